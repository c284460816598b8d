/*
 * Gives true only for a string with non-whitespace text. Null, non-string values and blank strings
 * give false, and converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RackLog.Utility.Converters
{
    /// <summary>
    /// True when the string holds any non-blank text.
    /// </summary>
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
