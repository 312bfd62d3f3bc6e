/*
 * Binding converter that turns a TransportViewModel into an image file name. The Type picks the
 * load or unload icon, IsWarehouse picks that icon's warehouse variant, and a null value or any
 * other type gives delete.png.
 */
using meltetix;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    public class TDToImageConverter : IValueConverter
    {
        public TDToImageConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value != null)
            {
                var transport = value as TransportViewModel;

                switch (transport.Type)
                {
                    // For example, Type L with IsWarehouse false gives load.png, and with
                    // IsWarehouse true gives loadMag.png.
                    case EN_TRANSPORT_TYPE.L: return transport.IsWarehouse ? "loadMag.png" : "load.png";
                    case EN_TRANSPORT_TYPE.U: return transport.IsWarehouse ? "unloadMag.png" : "unload.png";
                    case EN_TRANSPORT_TYPE.NULL: default: return "delete.png";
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
