/*
 * Builds the second protocol page entirely in code and binds every control by string path to a
 * view model taken from the IoC container. The constructor sets that view model as BindingContext,
 * runs the generated InitializeComponent, then calls BuildPageContent, which nests the controls
 * and assigns the result to Content. Small factory methods build the tappable frames,
 * label-and-icon rows and SVG icons. Converters and the log template are read from Resources, so
 * InitializeComponent must run before BuildPageContent. A LoadingView is layered over the whole
 * page.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using RackLog.Utility.Behaviours;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using RackLog.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProtocolSecondPage : BaseContentPage
    {
        public ProtocolSecondPage()
        {
            // The context is set before any control exists, so each binding created later resolves
            // against this view model once its control joins the page's tree and inherits the
            // context.
            BindingContext = IocHelper.Resolve<ProtocolSecondViewModel>();
            InitializeComponent();
            BuildPageContent();
        }

        /// <summary>
        /// Builds the page around the log list; runs after the generated InitializeComponent,
        /// which loads the log template into the page's resources.
        /// </summary>
        private void BuildPageContent()
        {
            var actionbar = new ActionbarView();
            actionbar.SetValue(ActionbarView.TitleProperty, "Protokoll 2/2");
            actionbar.SetBinding(ActionbarView.BackCommandProperty, "BackCommand");

            var titleLabel = new Label();
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BasicLabelStyle");
            titleLabel.SetBinding(Label.TextProperty, "SelectedProtocol.Title");

            var protocolLogsLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            // BindableLayout creates one child per log in this collection and sets that child's
            // BindingContext to the log, so the template's bindings are relative to a single log.
            protocolLogsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedProtocol.ProtocolLogs");
            // The DataTemplate calls CreateProtocolLogView once for each log item, so every log
            // gets its own view instance.
            BindableLayout.SetItemTemplate(protocolLogsLayout, new DataTemplate(CreateProtocolLogView));

            var newLogFrame = CreateNavigationFrame("Protokollpunkt hinzu", "NewLogCommand",
                CreateIcon(ImageConstants.RightChevronIcon, 18d));

            var acceptedComponentsFrame = CreateNavigationFrame("verwendete Bauteile bei Abnahme", "AcceptedComponentsCommand",
                CreateIcon(ImageConstants.RightChevronIcon, 18d));

            var resultFrame = CreateNavigationFrame("Ergebnis/weiteres Vorgehen", "ResultCommand",
                CreateIcon(ImageConstants.RightChevronIcon, 18d));

            var cameraIcon = CreateIcon(ImageConstants.CameraIcon, 18d);
            // Both icons sit in the same row and show opposite states. With IsParticipantsCaptured
            // false, the inverse converter yields true: the camera shows and the captured icon
            // hides. With true, the reverse holds.
            cameraIcon.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("SelectedProtocol.IsParticipantsCaptured", converter: GetConverter("inverseBooleanConverter")));
            var capturedIcon = CreateIcon(ImageConstants.CapturedIcon, 18d);
            capturedIcon.SetBinding(VisualElement.IsVisibleProperty, "SelectedProtocol.IsParticipantsCaptured");
            var participantFrame = CreateNavigationFrame("Teilnehmerliste Abnahme", "ParticipantCaptureCommand",
                cameraIcon, capturedIcon);

            var pictureTypePicker = new Picker();
            pictureTypePicker.SetBinding(Picker.ItemsSourceProperty, "PictureTypeList");
            pictureTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedProtocol.PdfPictureType");
            var dropdownIcon = CreateIcon(ImageConstants.DropdownIcon, 12d);
            dropdownIcon.Margin = new Thickness(0d, 0d, 10d, 0d);
            // The grid defines no rows or columns, so the picker and the dropdown icon share the
            // single cell and overlap. CreateIcon aligns the icon to the End, and the 10-unit
            // right margin keeps it off the edge, so it appears at the picker's right.
            var pictureTypeGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            pictureTypeGrid.Children.Add(pictureTypePicker);
            pictureTypeGrid.Children.Add(dropdownIcon);

            // Only the PDF icon runs a command. The 30-unit flag icon is display only.
            var pdfRow = CreateActionRow("pdf Protokoll erstellen",
                CreateIcon(ImageConstants.FlagIcon, 30d),
                CreateTappableIcon(ImageConstants.PdfIcon, "DownloadPdfCommand"));

            var shareRow = CreateActionRow("teilen / versenden",
                CreateTappableIcon(ImageConstants.ShareIcon, "SharePdfCommand"));

            var backButton = new Button { Text = "ZURÜCK" };
            // The grid has two equal star columns but holds only this button in column 0. The
            // button therefore takes half the width, and column 1 stays empty.
            Grid.SetColumn(backButton, 0);
            backButton.SetDynamicResource(VisualElement.StyleProperty, "BasicButtonStyle");
            backButton.SetBinding(Button.CommandProperty, "BackCommand");
            var buttonGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10d),
                ColumnSpacing = 10d
            };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            buttonGrid.Children.Add(backButton);

            var contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10d)
            };
            contentLayout.Children.Add(titleLabel);
            contentLayout.Children.Add(protocolLogsLayout);
            contentLayout.Children.Add(newLogFrame);
            contentLayout.Children.Add(acceptedComponentsFrame);
            contentLayout.Children.Add(resultFrame);
            contentLayout.Children.Add(participantFrame);
            contentLayout.Children.Add(pictureTypeGrid);
            contentLayout.Children.Add(pdfRow);
            contentLayout.Children.Add(shareRow);
            contentLayout.Children.Add(buttonGrid);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = contentLayout
            };

            // Spacing 0 places the action bar, the scroll area and the bottom navigation directly
            // against each other.
            var pageLayout = new StackLayout { Spacing = 0d };
            // Proportional bounds (0,0,1,1) together with AbsoluteLayoutFlags.All stretch the page
            // layout over the entire AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(pageLayout, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(pageLayout, AbsoluteLayoutFlags.All);
            pageLayout.Children.Add(actionbar);
            pageLayout.Children.Add(scrollView);
            pageLayout.Children.Add(new BottomNavigationControl());

            var rootLayout = new AbsoluteLayout();
            rootLayout.Children.Add(pageLayout);
            // Children added later draw on top, so the LoadingView is layered above the whole page
            // layout.
            rootLayout.Children.Add(new LoadingView());

            Content = rootLayout;
        }

        /// <summary>
        /// A tap anywhere on the frame runs the command found at commandPath on the inherited
        /// BindingContext. The label fills and expands, which pushes the icons to the right end in
        /// the order they are passed. With no icons, only the label remains.
        /// </summary>
        private ElevatedFrame CreateNavigationFrame(string text, string commandPath, params View[] icons)
        {
            // A locally set value takes precedence over a style setter, so the light gray
            // background stays even if GenericFrameStyle sets a different color.
            var frame = new ElevatedFrame { BackgroundColor = Color.LightGray };
            frame.SetDynamicResource(VisualElement.StyleProperty, "GenericFrameStyle");

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            frame.GestureRecognizers.Add(tapGesture);

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var label = new Label();
            label.SetDynamicResource(VisualElement.StyleProperty, "BasicLabelStyle");
            label.Text = text;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            row.Children.Add(label);

            foreach (var icon in icons)
            {
                row.Children.Add(icon);
            }

            frame.Content = row;
            return frame;
        }

        /// <summary>
        /// Unlike a navigation frame, this row has no frame and no tap gesture of its own. Any
        /// interaction comes from the icons passed in, such as those from CreateTappableIcon.
        /// </summary>
        private StackLayout CreateActionRow(string text, params View[] icons)
        {
            var row = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5d)
            };

            var label = new Label();
            label.SetDynamicResource(VisualElement.StyleProperty, "BasicLabelStyle");
            label.Text = text;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.VerticalTextAlignment = TextAlignment.Center;
            row.Children.Add(label);

            foreach (var icon in icons)
            {
                row.Children.Add(icon);
            }

            return row;
        }

        /// <summary>
        /// The icon is always 30 units. The command is bound on the behavior rather than on the
        /// image, and fade is set as the behavior's animation type.
        /// </summary>
        private SvgCachedImage CreateTappableIcon(string icon, string commandPath)
        {
            var image = CreateIcon(icon, 30d);
            var behavior = new ViewTappedButtonBehavior();
            behavior.SetValue(ViewTappedButtonBehavior.AnimationTypeProperty, AnimationType.Fade);
            behavior.SetBinding(ViewTappedButtonBehavior.CommandProperty, commandPath);
            image.Behaviors.Add(behavior);
            return image;
        }

        private SvgCachedImage CreateIcon(string icon, double size)
        {
            // Height and width are both set to size, giving a square box. For example,
            // CreateIcon(ImageConstants.RightChevronIcon, 18d) gives an 18×18 image, placed at the
            // end of its row and centered vertically.
            var image = new SvgCachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = size,
                WidthRequest = size,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            // The binding has an explicit source and the path ".", so its value is the icon string
            // itself, turned into an image by the converter. The page's BindingContext plays no
            // part here.
            image.SetBinding(CachedImage.SourceProperty,
                new Binding(".", converter: GetConverter("ImageToSvgConverter"), source: icon));
            return image;
        }

        /// <summary>
        /// Page resources are checked first and application resources second. A key found in
        /// neither makes the application indexer throw, and a value that is not an IValueConverter
        /// makes the cast throw.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (IValueConverter)value;
            }
            return (IValueConverter)Application.Current.Resources[key];
        }

        /// <summary>
        /// Creates the content of one log from the log template in the page's resources.
        /// </summary>
        private object CreateProtocolLogView()
        {
            // Indexing Resources throws if the page's resources hold no template under this key.
            // Each call to CreateContent returns a fresh view, so no two logs share one.
            return ((DataTemplate)Resources["ProtocolLogTemplate"]).CreateContent();
        }
    }
}
