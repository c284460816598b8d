/*
 * Code-behind for a page that takes its view model from the IoC helper and then builds, in code,
 * the row templates for two bindable layouts declared in XAML. Input rows hold two bordered
 * entries bound to LeftText and RightText, plus a close icon that sends the row's item to
 * DeleteInputCommand. Phone rows hold a close icon bound to DeletePhoneCommand and a
 * telephone-keyboard entry bound to Phone. Each delete binding is sourced at the page, because a
 * row's own binding context is its item.
 */
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using RackLog.Views.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSteelPage : BaseContentPage
    {
        public CreateSteelPage()
        {
            // Because the view model is assigned before InitializeComponent, the XAML bindings
            // find it as soon as they are created.
            BindingContext = IocHelper.Resolve<CreateSteelViewModel>();
            InitializeComponent();

            // The factory runs for every item. Each row gets a fresh InputRowTemplate that carries
            // the page, so its delete binding can reach the page's view model.
            BindableLayout.SetItemTemplate(inputLayout, new DataTemplate(() =>
                new InputRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate()));
            // This must come after InitializeComponent, because inputLayout and phoneLayout only
            // exist once the XAML has loaded.
            BindableLayout.SetItemTemplate(phoneLayout, new DataTemplate(LoadPhoneTemplate));
        }

        private sealed partial class InputRowTemplate
        {
            /// <summary>
            /// The page is searched for among these objects. Only the first CreateSteelPage found
            /// is used, and a null array or one without a page leaves the delete binding with a
            /// null source.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 5d
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // The two star columns share what is left after the fixed 30-unit delete column
                // and the spacing. For example, a width of 330 leaves 330 - 30 - 2×5 = 290, so
                // each entry column is 145.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                grid.Children.Add(CreateEntryFrame(0, "LeftText"));
                grid.Children.Add(CreateEntryFrame(1, "RightText"));

                var deleteLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(deleteLayout, 2);

                var page = parentValues?.OfType<CreateSteelPage>().FirstOrDefault();
                var deleteTap = new TapGestureRecognizer();
                // The path runs through the page's BindingContext, since the row itself is bound
                // to the item and has no delete command of its own.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteInputCommand", source: page));
                // The "." path passes the row's bound item itself, so the command knows which
                // entry to remove.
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
                // Sourcing the binding at the constant with path "." makes the image show that
                // constant directly.
                closeImage.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.CloseIcon));
                deleteLayout.Children.Add(closeImage);

                grid.Children.Add(deleteLayout);
                return grid;
            }

            /// <summary>
            /// Builds one bordered entry cell in the given column, with its text bound to textPath
            /// on the row item. Padding depends on the platform: horizontal only on Android, all
            /// sides on iOS, and none elsewhere.
            /// </summary>
            private static Frame CreateEntryFrame(int column, string textPath)
            {
                var frame = new Frame();
                Grid.SetColumn(frame, column);

                if (Device.RuntimePlatform == Device.Android)
                {
                    frame.Padding = new Thickness(5, 0, 5, 0);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    frame.Padding = new Thickness(5);
                }
                else
                {
                    frame.Padding = new Thickness(0);
                }

                // Dynamic resources are used so the border and style follow later changes to the
                // resource dictionaries, such as a theme switch.
                frame.SetDynamicResource(Frame.BorderColorProperty, "OnSurfaceVariant");
                frame.SetDynamicResource(VisualElement.StyleProperty, "GenericFrameStyle");

                var entry = new BorderlessEntry();
                entry.SetBinding(Entry.TextProperty, new Binding(textPath));
                frame.Content = entry;

                return frame;
            }
        }

        /// <summary>
        /// Mirrors the input row, but with the delete icon start-aligned in column 0 and a single
        /// phone entry in column 1. The two columns are equal star widths.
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
            // The method runs on the page instance, so the page is the binding source directly
            // without any lookup.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeletePhoneCommand", source: this));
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
            closeIcon.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.CloseIcon));
            deleteLayout.Children.Add(closeIcon);

            grid.Children.Add(deleteLayout);

            var phoneFrame = new Frame();
            Grid.SetColumn(phoneFrame, 1);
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
            phoneFrame.SetDynamicResource(Frame.BorderColorProperty, "OnSurfaceVariant");
            phoneFrame.SetDynamicResource(VisualElement.StyleProperty, "GenericFrameStyle");

            // The Telephone keyboard limits the on-screen keys to digits and phone symbols, but it
            // does not validate what ends up in Phone.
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
