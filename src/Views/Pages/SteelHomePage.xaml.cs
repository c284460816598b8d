/*
 * Page code-behind that resolves its view model through IocHelper and uses it as the binding
 * context.
 */
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    public partial class SteelHomePage : BaseContentPage
    {
        public SteelHomePage()
        {
            // Set before InitializeComponent so the XAML bindings find this view model as they are
            // created.
            BindingContext = IocHelper.Resolve<SteelHomeViewModel>();
            InitializeComponent();
        }
    }
}
