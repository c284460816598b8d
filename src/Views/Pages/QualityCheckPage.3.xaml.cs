using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using RackLog.Models.Enums;
using RackLog.Utility.Behaviours;
using RackLog.Utility.Helpers;
using RackLog.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QualityCheckPage : BaseContentPage
    {
        public QualityCheckPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateFeatureTemplate()
        {
            // The factory runs once per item that uses this template, so every feature row gets
            // its own labels, images and behaviour instead of sharing one view tree.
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
                // Dynamic resources are looked up by key at runtime and pick up later changes to
                // the resource dictionary; a missing key leaves the default value in place.
                featureNameLabel.SetDynamicResource(VisualElement.StyleProperty, "BasicLabelStyle");
                featureNameLabel.SetDynamicResource(Label.FontSizeProperty, "font16");
                featureNameLabel.SetBinding(Label.TextProperty, "FeatureName");
                featureLayout.Children.Add(featureNameLabel);

                var metricLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0
                };
                // The metric rows follow the feature's "MetricList" property, so each feature
                // shows only its own metrics; the spacing of zero leaves the gaps between rows to
                // the metric template.
                metricLayout.SetBinding(BindableLayout.ItemsSourceProperty, "MetricList");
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
                // Binding "." against the icon constant sets the image source to that constant
                // through a binding rather than assigning it directly.
                addIcon.SetBinding(CachedImage.SourceProperty, new Binding(".", source: ImageConstants.AddIcon));

                var addTappedBehavior = new ViewTappedButtonBehavior();
                addTappedBehavior.SetValue(ViewTappedButtonBehavior.AnimationTypeProperty, AnimationType.Fade);
                // The item's BindingContext is the feature itself, so the command has to be found
                // on the page's BindingContext; binding with source this reaches the page's view
                // model from inside the template.
                addTappedBehavior.SetBinding(ViewTappedButtonBehavior.CommandProperty, new Binding("BindingContext.AddMetricCommand", source: this));
                // The path "." passes the whole feature item as the command parameter, which tells
                // the page which feature the new metric belongs to.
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
    }
}
