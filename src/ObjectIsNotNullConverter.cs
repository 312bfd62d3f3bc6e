/*
 * One-way binding converter: any non-null value gives true, null gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// True when the value is not null.
    /// </summary>
    public class ObjectIsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A bool cannot be turned back into the original object, so this always throws.
            throw new NotSupportedException();
        }
    }
}
