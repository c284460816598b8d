/*
 * Code-behind for a compiled XAML page that binds to a view model resolved from the IoC helper.
 */
using RackLog.ViewModels;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RackLogWebPage : BaseContentPage
    {
        public RackLogWebPage()
        {
            // Set before InitializeComponent, so bindings see the view model as soon as the XAML
            // creates them.
            BindingContext = Utility.Helpers.IocHelper.Resolve<RackLogWebViewModel>();
            InitializeComponent();
        }
    }
}
