using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// Shows a missing number as empty text and any other number as it is, for the package sizes
    /// and weight.
    /// </summary>
    public class DoubleNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            return System.Convert.ToDouble(value).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
