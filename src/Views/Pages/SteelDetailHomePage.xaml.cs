/*
 * Shows a page whose XAML bindings draw their data from a view model resolved through IocHelper.
 */
using Xamarin.Forms;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using RackLog.Utility.Behaviours;

namespace RackLog.Views.Pages
{
	public partial class SteelDetailHomePage : BaseContentPage
	{
        public SteelDetailHomePage()
		{
            // Set before InitializeComponent, so the XAML bindings already have this view model
            // when they are created.
            BindingContext = IocHelper.Resolve<SteelDetailHomeViewModel>();

            InitializeComponent();
		}
    }
}
