using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using RackLog.Utility.Helpers;
using RackLog.ViewModels.Interfaces;
using RackLog.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QualityCheckPage : BaseContentPage
    {
        /// <summary>
        /// Builds one row whose bindings resolve against whatever item becomes its BindingContext.
        /// </summary>
        private Grid CreateInputRowTemplate()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5d
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Two equal star columns share the width left after the fixed 30-unit delete column
            // and two 5-unit gaps; on a 360-wide row each field gets 160.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

            var leftFrame = CreateInputFrame("LeftText");
            Grid.SetColumn(leftFrame, 0);
            grid.Children.Add(leftFrame);

            var rightFrame = CreateInputFrame("RightText");
            Grid.SetColumn(rightFrame, 1);
            grid.Children.Add(rightFrame);

            // The tap sits on this filling layout rather than the 18x18 icon, so the whole 30-wide
            // cell takes the tap.
            var deleteLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(deleteLayout, 2);

            var deleteTap = new TapGestureRecognizer();
            // Source is the page, so the command resolves against the page's view model, not the
            // row's item; the row's own BindingContext would not carry DeleteInputCommand.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteInputCommand", source: this));
            // "." passes the row's BindingContext, the item this row shows, so the command knows
            // which row to remove.
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            deleteLayout.GestureRecognizers.Add(deleteTap);

            var closeImage = new SvgCachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 18d,
                WidthRequest = 18d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            closeImage.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.CloseIcon));
            deleteLayout.Children.Add(closeImage);

            grid.Children.Add(deleteLayout);

            return grid;
        }

        private static Frame CreateInputFrame(string textPath)
        {
            var frame = new Frame
            {
                Padding = GetInputFramePadding()
            };
            // Dynamic resources follow theme changes at runtime instead of freezing the value at
            // creation.
            frame.SetDynamicResource(Frame.BorderColorProperty, "OnSurfaceVariant");
            frame.SetDynamicResource(VisualElement.StyleProperty, "GenericFrameStyle");

            var entry = new BorderlessEntry();
            entry.SetBinding(Entry.TextProperty, textPath);
            frame.Content = entry;

            return frame;
        }

        private static Thickness GetInputFramePadding()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return new Thickness(5, 0, 5, 0);
                case Device.iOS:
                    return new Thickness(5);
                default:
                    // Platforms other than Android and iOS get zero padding.
                    return default(Thickness);
            }
        }
    }
}
