/*
 * Binding converter that negates a bool for display. Null counts as false and gives true, and
 * converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return true;
            // Any value that is not a boxed bool throws InvalidCastException here.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
