// Stand-in for PdfSharp.Xamarin.Forms (not served here): only the ShouldRender attached
// property that MainPage.xaml sets to keep a view out of a rendered PDF.
using Xamarin.Forms;

namespace PdfSharp.Xamarin.Forms
{
    public static class PdfRendererAttributes
    {
        public static readonly BindableProperty ShouldRenderProperty =
            BindableProperty.CreateAttached("ShouldRender", typeof(bool), typeof(PdfRendererAttributes), true);

        public static bool GetShouldRender(BindableObject view) => (bool)view.GetValue(ShouldRenderProperty);

        public static void SetShouldRender(BindableObject view, bool value) => view.SetValue(ShouldRenderProperty, value);
    }
}
