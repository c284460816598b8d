/*
 * Builds a horizontal bar in code from a 24-point back icon and a title label. Both children bind
 * to this control's own properties, so setting Title, IsBackVisible or BackCommand on the bar
 * updates them directly. The background comes from the Primary resource and the title style from
 * ScreenTitleTextStyle. Both are looked up as dynamic resources, so replacing them at runtime
 * reaches the bar.
 */
using System.Windows.Input;
using FFImageLoading.Svg.Forms;
using RackLog.Utility.Helpers;
using Xamarin.Forms;

namespace RackLog.Views.Controls
{
    /// <summary>
    /// The bar at the top of every page: a back icon that runs BackCommand and the page title.
    /// </summary>
    public class ActionbarView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ActionbarView));

        /// <summary>
        /// The back icon shows by default and is hidden only when this is set to false.
        /// </summary>
        public static readonly BindableProperty IsBackVisibleProperty =
            BindableProperty.Create(nameof(IsBackVisible), typeof(bool), typeof(ActionbarView), true);

        public static readonly BindableProperty BackCommandProperty =
            BindableProperty.Create(nameof(BackCommand), typeof(ICommand), typeof(ActionbarView));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsBackVisible
        {
            get => (bool)GetValue(IsBackVisibleProperty);
            set => SetValue(IsBackVisibleProperty, value);
        }

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public ActionbarView()
        {
            var backIcon = new SvgCachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 24,
                WidthRequest = 24,
                VerticalOptions = LayoutOptions.Center,
                Source = ImageConstants.BackIcon
            };
            // Each binding uses source: this, so it reads the bar's own properties whatever
            // BindingContext the page gives the bar.
            backIcon.SetBinding(IsVisibleProperty, new Binding(nameof(IsBackVisible), source: this));
            var backTap = new TapGestureRecognizer();
            // The command is bound on the gesture recognizer rather than on the image, so a tap on
            // the icon runs BackCommand.
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(BackCommand), source: this));
            backIcon.GestureRecognizers.Add(backTap);

            var titleLabel = new Label { VerticalOptions = LayoutOptions.Center };
            titleLabel.SetDynamicResource(StyleProperty, "ScreenTitleTextStyle");
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

            // The stack is a fixed 50 high with 10 padding, and the icon and title are both
            // centred vertically within it.
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
                HeightRequest = 50,
                Children = { backIcon, titleLabel }
            };
            SetDynamicResource(BackgroundColorProperty, "Primary");
        }
    }
}
