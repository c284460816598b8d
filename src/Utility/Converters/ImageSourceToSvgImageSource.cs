using System;
using System.Globalization;
using Xamarin.Forms;

namespace RackLog.Utility.Converters
{
    /// <summary>
    /// Turns an icon string from ImageConstants ("resource://RackLog.Resources.add.svg") into an
    /// image source that reads the embedded SVG.
    /// </summary>
    public class ImageSourceToSvgImageSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string icon
                ? ImageSource.FromResource(icon.Replace("resource://", ""), typeof(App).Assembly)
                : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
