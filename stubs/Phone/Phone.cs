// Stand-in for the phone's screen and touch (a device, not rebuilt here): starts the app as the
// platform project did, shows the top page as text with a number on everything that can be
// tapped, typed into, picked, toggled or dated, and carries out those actions and alert answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FFImageLoading.Forms;
using RackLog.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RackLog.Phone
{
    /// <summary>
    /// One numbered thing on the screen and what it is.
    /// </summary>
    public sealed class ScreenItem
    {
        public int Number { get; set; }
        public string Kind { get; set; }
        public string Text { get; set; }
        public Element Element { get; set; }

        public override string ToString() => $"[{Number}] {Kind}: {Text}";
    }

    public sealed class Phone
    {
        static Phone _current;

        public App App { get; private set; }

        /// <summary>
        /// The alert on screen, waiting for an answer; null when there is none.
        /// </summary>
        public AlertArguments Alert { get; private set; }

        public Page TopPage => App.Navigation.CurrentPage;

        public List<ScreenItem> Items { get; } = new List<ScreenItem>();

        public List<string> Lines { get; } = new List<string>();

        /// <summary>
        /// Does what the phone's platform project did: sets up the platform, configures the
        /// container and loads the app; the quality-check edition is chosen before the app is made.
        /// </summary>
        public static Phone Start(bool qualityCheckEdition = false)
        {
            PhonePlatform.Init();
            if (_current == null)
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, alert) => _current.Alert = alert);
                // A pushed page is on the screen, so it can show its own alerts.
                App.Navigation.Pushed += (sender, args) => args.Page.IsPlatformEnabled = true;
            }

            _current = new Phone();
            App.IsQCEnabled = qualityCheckEdition;
            App.Navigation.IsPlatformEnabled = true;
            App.ConfigureIoCContainer();
            _current.App = new App();
            _current.Settle();
            return _current;
        }

        /// <summary>
        /// Lets the app finish what it is doing, then reads the screen anew.
        /// </summary>
        public void Settle()
        {
            PhonePlatform.MainLoop.RunUntilIdle(() => Alert != null);
            Read();
        }

        /// <summary>
        /// Carries out one typed line: tap N, type N text, pick N item, toggle N, date N dd.MM.yyyy,
        /// back; while an alert shows, the line answers it (a button's number or text).
        /// </summary>
        public void Execute(string line)
        {
            line = line.Trim();
            if (Alert != null)
            {
                var alert = Alert;
                Alert = null;
                alert.SetResult(alert.Accept != null && (line == "1" || string.Equals(line, alert.Accept, StringComparison.OrdinalIgnoreCase)));
            }
            else if (line == "back")
                App.Navigation.SendBackButtonPressed();
            else
                Act(line);
            Settle();
        }

        void Act(string line)
        {
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var item = parts.Length > 1 && int.TryParse(parts[1], out var number) ? Items.FirstOrDefault(i => i.Number == number) : null;
            var value = parts.Length > 2 ? parts[2] : "";
            switch (parts[0])
            {
                case "tap" when item?.Element is Button button:
                    button.SendClicked();
                    break;
                case "tap" when item?.Element is View view:
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    break;
                case "type" when item?.Element is InputView input:
                    input.Text = value;
                    break;
                case "pick" when item?.Element is Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    picker.SelectedIndex = items.FindIndex(i => i?.ToString() == value);
                    break;
                case "toggle" when item?.Element is Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "date" when item?.Element is DatePicker datePicker:
                    datePicker.Date = DateTime.ParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException($"Not understood: {line}");
            }
        }

        /// <summary>
        /// The screen as text: the page, then the alert over it.
        /// </summary>
        public string Render()
        {
            var text = new StringBuilder();
            foreach (var line in Lines)
                text.AppendLine(line);
            if (Alert != null)
            {
                text.AppendLine($"*** ALERT {Alert.Title} {Alert.Message}".TrimEnd());
                text.AppendLine(Alert.Accept != null ? $"    [1] {Alert.Accept}   [2] {Alert.Cancel}" : $"    [1] {Alert.Cancel}");
            }
            return text.ToString();
        }

        void Read()
        {
            Items.Clear();
            Lines.Clear();
            _consumed.Clear();
            if (TopPage != null)
                Walk(TopPage);
        }

        readonly HashSet<Element> _consumed = new HashSet<Element>();

        void Add(string kind, string text, Element element)
        {
            var item = new ScreenItem { Number = Items.Count + 1, Kind = kind, Text = text, Element = element };
            Items.Add(item);
            Lines.Add(item.ToString());
        }

        void Walk(Element element)
        {
            // A date picker opens from its calendar icon, so it is listed even while hidden.
            if (element is VisualElement visual && !visual.IsVisible && !(element is DatePicker))
                return;

            switch (element)
            {
                case ActionbarView actionbar:
                    Lines.Add($"=== {actionbar.Title} ===");
                    var backIcon = ((IElementController)actionbar.Content).LogicalChildren.OfType<View>().First();
                    if (actionbar.IsBackVisible)
                        Add("tap", "< zurück", backIcon);
                    return;
                case LoadingView _:
                    Lines.Add("(busy)");
                    return;
                case Label label:
                    if (!_consumed.Contains(label) && !string.IsNullOrWhiteSpace(label.Text))
                        Lines.Add(label.Text);
                    return;
                case Button button:
                    Add("tap", button.Text, button);
                    return;
                case InputView input:
                    var placeholder = (input as Entry)?.Placeholder ?? (input as SearchBar)?.Placeholder ?? (input as Editor)?.Placeholder;
                    if (input.IsEnabled)
                        Add("type", $"{placeholder} = {input.Text}", input);
                    else if (!string.IsNullOrEmpty(placeholder + input.Text))
                        Lines.Add($"{placeholder}: {input.Text}");
                    return;
                case Picker picker:
                    Add("pick", $"{picker.SelectedItem} (of {string.Join(" | ", picker.ItemsSource?.Cast<object>() ?? new object[0])})", picker);
                    return;
                case Switch toggle:
                    Add("toggle", toggle.IsToggled ? "on" : "off", toggle);
                    return;
                case DatePicker datePicker:
                    Add("date", datePicker.Date.ToString("dd.MM.yyyy"), datePicker);
                    return;
                case ListView listView:
                    foreach (var cell in listView.TemplatedItems)
                        if (cell is ViewCell viewCell)
                            Walk(viewCell.View);
                    return;
            }

            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                Add("tap", Describe(view), view);

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child);
        }

        /// <summary>
        /// What a tappable shows: its texts, else its icon and the texts beside it. Where some of
        /// its icons are hidden, the shown ones tell its state (a ticked box, the chosen tab).
        /// </summary>
        string Describe(View view)
        {
            var labels = Visible(view).OfType<Label>().Where(l => !string.IsNullOrWhiteSpace(l.Text)).ToList();
            _consumed.UnionWith(labels);
            var icons = Visible(view).OfType<CachedImage>().Select(i => IconName(i.Source)).ToList();
            var state = All(view).OfType<CachedImage>().Count() > icons.Count ? $" [{string.Join(" ", icons)}]" : "";
            if (labels.Any())
                return string.Join(" ", labels.Select(l => l.Text)) + state;

            var beside = view.Parent is Layout parent
                ? Visible(parent).OfType<Label>().Where(l => !string.IsNullOrWhiteSpace(l.Text)).Select(l => l.Text).ToList()
                : new List<string>();
            return string.Join(" ", icons) + (beside.Any() ? $" ({string.Join(" ", beside)})" : "");
        }

        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Visible(child))
                    yield return descendant;
        }

        /// <summary>
        /// The title an SVG icon carries; a photo has none.
        /// </summary>
        static string TitleOf(StreamImageSource source)
        {
            var stream = source.Stream(CancellationToken.None).Result;
            if (stream == null || !stream.CanSeek)
                return null;
            var start = stream.Position;
            var buffer = new byte[512];
            var head = Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
            stream.Position = start;
            var match = Regex.Match(head, "<title>(.*?)</title>");
            return match.Success ? match.Groups[1].Value : null;
        }

        static string IconName(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri:
                    var parts = uri.Uri.OriginalString.Split('.');
                    return parts.Length > 1 ? parts[parts.Length - 2] : uri.Uri.OriginalString;
                case FileImageSource file:
                    return file.File;
                case StreamImageSource stream:
                    return TitleOf(stream) ?? "picture";
                default:
                    return "icon";
            }
        }
    }
}
