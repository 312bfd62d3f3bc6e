/*
 * Binding converter that maps a transport type to load.png, unload.png or delete.png. The value
 * may be anything whose string form StringExtensions.ToEnum reads, and there is no warehouse
 * variant.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    public class TypeToImageConverter : IValueConverter
    {
        public TypeToImageConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // EN_TRANSPORT_TYPE.NULL is the fallback handed to ToEnum. That value, like any
                // type other than L or U, selects delete.png.
                switch (StringExtensions.ToEnum<EN_TRANSPORT_TYPE>(value.ToString(), EN_TRANSPORT_TYPE.NULL))
                {
                    case EN_TRANSPORT_TYPE.L:   return "load.png";
                    case EN_TRANSPORT_TYPE.U:   return "unload.png";
                    case EN_TRANSPORT_TYPE.NULL:default: return "delete.png";
                }
            }
            return "delete.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
