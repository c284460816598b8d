using System;
using System.Globalization;
using Xamarin.Forms;

namespace RackLog.Utility.Converters
{
    /// <summary>
    /// True for the protocol status "Other", which needs its own free-text status.
    /// </summary>
    public class OtherProtocolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == "Other";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
