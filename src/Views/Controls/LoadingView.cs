using Xamarin.Forms;

namespace RackLog.Views.Controls
{
    /// <summary>
    /// Covers the whole AbsoluteLayout of a page with a spinner while the page's IsBusy is true.
    /// </summary>
    public class LoadingView : ContentView
    {
        public LoadingView()
        {
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);
            this.SetBinding(IsVisibleProperty, "IsBusy");

            var spinner = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            spinner.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            spinner.SetDynamicResource(ActivityIndicator.ColorProperty, "Primary");
            Content = spinner;
        }
    }
}
