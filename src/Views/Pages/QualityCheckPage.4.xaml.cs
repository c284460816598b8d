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
            // Builds the compiled XAML; item taps reach page commands through the page named
            // "this".
            InitializeComponent();
        }
    }
}
