/*
 * Binding converter that shows an int one higher (0 becomes 1), maps null to 1 and refuses
 * conversion back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    public class IntPlusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return 1;
            // This is an unboxing cast, so any value that is not a boxed int throws
            // InvalidCastException.
            return (int)value + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
