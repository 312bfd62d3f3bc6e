using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// True gives the primary colour, false white, as the selected and unselected tabs use them.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool selected && selected)
                return Color.FromHex(ColorUtility.PrimaryColorHex);
            return Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
