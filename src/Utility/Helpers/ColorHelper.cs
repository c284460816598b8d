/*
 * Converts a Xamarin.Forms color to a six-digit lowercase hex string of its red, green and blue
 * channels, dropping alpha; for example (1, 0.5, 0) gives ff8000.
 */
using Xamarin.Forms;

namespace RackLog.Utility.Helpers
{
    public static class ColorHelper
    {
        public static string GetHexString(Color color)
        {
            double factor = 1.0;
            int R = (int)(System.Math.Round(color.R * 255 / factor) * factor);
            int G = (int)(System.Math.Round(color.G * 255 / factor) * factor);
            int B = (int)(System.Math.Round(color.B * 255 / factor) * factor);

            return string.Format("{0:X2}{1:X2}{2:X2}", R, G, B).ToLower();
        }
    }
}
