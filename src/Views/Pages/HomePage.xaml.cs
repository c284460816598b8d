/*
 * Sets up the home page by resolving a HomeViewModel through IocHelper as its binding context,
 * then loading its XAML.
 */
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace RackLog.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseContentPage
    {
        public HomePage()
        {
            // Set before InitializeComponent so bindings created while loading the XAML already
            // have this context.
            BindingContext = IocHelper.Resolve<HomeViewModel>();

            InitializeComponent();
        }
    }
}
