using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using RackLog.Utility.Helpers;
using RackLog.Views.Controls;
using Xamarin.Forms;

namespace RackLog.Views.Pages
{
    public partial class CreateSteelPage : BaseContentPage
    {
        /// <summary>
        /// Builds one row of the phone list; returned as object so it can serve as a DataTemplate
        /// factory. Each call yields a fresh grid, so rows never share views.
        /// </summary>
        private object LoadPhoneTemplate()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5d
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var deleteLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(deleteLayout, 0);

            var deleteTap = new TapGestureRecognizer();
            // The row's binding context is the phone item, so the command is reached through this
            // page's BindingContext (the view model) via an explicit source.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeletePhoneCommand", source: this));
            // Binding to "." passes the row's own item, telling the command which phone number to
            // delete.
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            deleteLayout.GestureRecognizers.Add(deleteTap);

            var closeIcon = new SvgCachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 18d,
                WidthRequest = 18d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The source object itself is bound, so the icon shows ImageConstants.CloseIcon
            // unchanged.
            closeIcon.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.CloseIcon));
            deleteLayout.Children.Add(closeIcon);

            grid.Children.Add(deleteLayout);

            var phoneFrame = new Frame();
            Grid.SetColumn(phoneFrame, 1);
            // Android gets no vertical padding, iOS five on every side, and any other platform
            // none.
            if (Device.RuntimePlatform == Device.Android)
            {
                phoneFrame.Padding = new Thickness(5, 0, 5, 0);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                phoneFrame.Padding = new Thickness(5);
            }
            else
            {
                phoneFrame.Padding = new Thickness(0);
            }
            // Dynamic resources follow later changes to the resource dictionaries, unlike a
            // one-time lookup.
            phoneFrame.SetDynamicResource(Frame.BorderColorProperty, "OnSurfaceVariant");
            phoneFrame.SetDynamicResource(VisualElement.StyleProperty, "GenericFrameStyle");

            var phoneEntry = new BorderlessEntry
            {
                Keyboard = Keyboard.Telephone
            };
            phoneEntry.SetBinding(Entry.TextProperty, new Binding("Phone"));
            phoneFrame.Content = phoneEntry;

            grid.Children.Add(phoneFrame);

            return grid;
        }
    }
}
