/*
 * Page whose binding context is a view model resolved through the IoC helper.
 */
using RackLog.Utility.Helpers;

using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ResultOrProceedPage : BaseContentPage
    {
		public ResultOrProceedPage ()
		{
            // Set before InitializeComponent, so the XAML bindings start against this view model.
            BindingContext = IocHelper.Resolve<ViewModels.ResultOrProceedViewModel>();

            InitializeComponent();
		}
    }
}
