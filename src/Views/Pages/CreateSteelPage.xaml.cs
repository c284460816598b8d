using RackLog.Utility.Helpers;
using RackLog.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSteelPage : BaseContentPage
    {
        public CreateSteelPage()
        {
            // Binding context is set before InitializeComponent, so XAML bindings resolve against
            // the view model when first created.
            BindingContext = IocHelper.Resolve<CreateSteelViewModel>();
            InitializeComponent();
        }
    }
}
