using Xamarin.Forms;

namespace RackLog.Views.Controls
{
    /// <summary>
    /// A ViewCell whose selected row the platform paints in SelectedBackgroundColor.
    /// </summary>
    public class CustomListViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(CustomListViewCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
    }
}
