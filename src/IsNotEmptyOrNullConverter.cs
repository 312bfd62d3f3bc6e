using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// True when the value is there and its text is not empty, for example a plate or a distance.
    /// </summary>
    public class IsNotEmptyOrNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && !string.IsNullOrEmpty(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
