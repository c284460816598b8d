/*
 * Builds a quality-check page whose view model is resolved from the container and whose two
 * repeating sections get item templates built in code. One section repeats rows of two bound text
 * entries plus a delete icon. The other repeats feature blocks, each with a bold name, a nested
 * metric list drawn from a resource template, and an add icon. The commands are reached through
 * the page's BindingContext, while each row passes its own list item as the command parameter.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using RackLog.Views.Controls;
using RackLog.Utility.Behaviours;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QualityCheckPage : BaseContentPage
    {
        public QualityCheckPage()
        {
            // The view model is assigned before InitializeComponent, so elements created from the
            // XAML inherit it as they are added to the page.
            BindingContext = IocHelper.Resolve<QualityCheckViewModel>();
            InitializeComponent();

            // This must come after InitializeComponent, because a2PartNumberLayout and
            // featureLayout are fields set by it and are null before. The Func overload makes
            // every item build a fresh grid.
            BindableLayout.SetItemTemplate(a2PartNumberLayout, new DataTemplate(CreateInputRowTemplate));
            BindableLayout.SetItemTemplate(featureLayout, CreateFeatureTemplate());
        }

        /// <summary>
        /// Sends focus to targetDatePicker, so a tap on the sending view acts on the date picker.
        /// </summary>
        void Handle_TargetDate(object sender, EventArgs args)
        {
            targetDatePicker.Focus();
        }

        private Grid CreateInputRowTemplate()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5d
            };
            // The two star columns split whatever the fixed 30-unit delete column and spacing
            // leave. For example, at 330 wide with two 5-unit gaps, each gets (330 - 30 - 10) / 2
            // = 145.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

            var leftFrame = CreateInputFrame("LeftText");
            Grid.SetColumn(leftFrame, 0);
            grid.Children.Add(leftFrame);

            var rightFrame = CreateInputFrame("RightText");
            Grid.SetColumn(rightFrame, 1);
            grid.Children.Add(rightFrame);

            var deleteLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(deleteLayout, 2);

            var deleteTap = new TapGestureRecognizer();
            // A row's binding context is its list item, so the command path is resolved on the
            // page itself to reach the view model.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteInputCommand", source: this));
            // The path "." passes the row's own item, so the command knows which input row to
            // remove.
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
            // With a fixed source and path ".", the bound value is ImageConstants.CloseIcon
            // itself.
            closeImage.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.CloseIcon));
            deleteLayout.Children.Add(closeImage);

            grid.Children.Add(deleteLayout);

            return grid;
        }

        /// <summary>
        /// Static because it uses no page state. textPath names the item property (LeftText or
        /// RightText) that the entry edits, and Entry.Text binds two-way by default.
        /// </summary>
        private static Frame CreateInputFrame(string textPath)
        {
            var frame = new Frame
            {
                Padding = GetInputFramePadding()
            };
            // Dynamic resources are looked up by key at runtime and re-applied if the resource
            // value changes later.
            frame.SetDynamicResource(Frame.BorderColorProperty, "OnSurfaceVariant");
            frame.SetDynamicResource(VisualElement.StyleProperty, "GenericFrameStyle");

            var entry = new BorderlessEntry();
            entry.SetBinding(Entry.TextProperty, textPath);
            frame.Content = entry;

            return frame;
        }

        private static Thickness GetInputFramePadding()
        {
            // Android gets horizontal padding only and iOS gets 5 on every side. Any other
            // platform falls to default(Thickness), which is zero padding.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return new Thickness(5, 0, 5, 0);
                case Device.iOS:
                    return new Thickness(5);
                default:
                    return default(Thickness);
            }
        }

        private DataTemplate CreateFeatureTemplate()
        {
            // The factory runs once per feature item, so each feature gets its own views and its
            // own nested metric list.
            return new DataTemplate(() =>
            {
                var featureLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var featureNameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontAttributes = FontAttributes.Bold
                };
                featureNameLabel.SetDynamicResource(VisualElement.StyleProperty, "BasicLabelStyle");
                featureNameLabel.SetDynamicResource(Label.FontSizeProperty, "font16");
                featureNameLabel.SetBinding(Label.TextProperty, "FeatureName");
                featureLayout.Children.Add(featureNameLabel);

                var metricLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };
                // MetricList is resolved against the feature item, and the nested layout repeats
                // one metric row per entry.
                metricLayout.SetBinding(BindableLayout.ItemsSourceProperty, "MetricList");
                // Called inside the factory, so the resource lookup happens each time a feature
                // block is built.
                BindableLayout.SetItemTemplate(metricLayout, CreateMetricTemplate());
                featureLayout.Children.Add(metricLayout);

                var addRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5, 5, 5, 10)
                };

                var addIcon = new SvgCachedImage
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 30
                };
                addIcon.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.AddIcon));

                // The behaviour turns the icon into a tap target and uses the Fade animation type.
                var addTappedBehavior = new ViewTappedButtonBehavior();
                addTappedBehavior.SetValue(ViewTappedButtonBehavior.AnimationTypeProperty, AnimationType.Fade);
                // As with the delete icon, the command comes from the page's context. The
                // parameter "." is the feature item that will receive the new metric.
                addTappedBehavior.SetBinding(ViewTappedButtonBehavior.CommandProperty, new Binding("BindingContext.AddMetricCommand", source: this));
                addTappedBehavior.SetBinding(ViewTappedButtonBehavior.CommandParameterProperty, ".");
                addIcon.Behaviors.Add(addTappedBehavior);
                addRow.Children.Add(addIcon);

                var infoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };

                var infoIcon = new SvgCachedImage
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 18,
                    WidthRequest = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                infoIcon.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.InfoIcon));
                infoLayout.Children.Add(infoIcon);

                // The caption is fixed text and is not bound to the feature.
                var infoLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = "Merkmal"
                };
                infoLabel.SetDynamicResource(VisualElement.StyleProperty, "BasicLabelStyle");
                infoLabel.SetDynamicResource(Label.TextColorProperty, "OnSurfaceVariant");
                infoLayout.Children.Add(infoLabel);

                addRow.Children.Add(infoLayout);
                featureLayout.Children.Add(addRow);

                return featureLayout;
            });
        }

        /// <summary>
        /// The row of one metric, kept as a template in the page's resources.
        /// </summary>
        private DataTemplate CreateMetricTemplate()
        {
            // The lookup needs "MetricTemplate" to exist in the page's own Resources. A missing
            // key throws from the indexer, and a value of another type fails the cast.
            return (DataTemplate)Resources["MetricTemplate"];
        }
    }
}
