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
        const string ResourcePrefix = "resource://";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string icon) || string.IsNullOrEmpty(icon))
                return null;

            return icon.StartsWith(ResourcePrefix)
                ? ImageSource.FromResource(icon.Substring(ResourcePrefix.Length), typeof(App).Assembly)
                : ImageSource.FromFile(icon);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
