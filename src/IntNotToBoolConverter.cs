using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// True when the count is zero or less; null counts as zero.
    /// </summary>
    public class IntNotToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || System.Convert.ToInt32(value) <= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
