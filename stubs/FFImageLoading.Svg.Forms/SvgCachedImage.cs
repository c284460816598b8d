// Stand-in for the FFImageLoading.Svg.Forms SVG image view (not served here): a CachedImage
// whose source names an SVG icon; nothing is rendered.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
