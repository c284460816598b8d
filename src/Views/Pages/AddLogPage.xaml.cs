/*
 * Page for adding a log: it binds to an AddLogViewModel from the IoC helper and moves focus to the
 * target date picker when its handler fires.
 */
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddLogPage : BaseContentPage
    {
        public AddLogPage()
        {
            // Set before InitializeComponent, so bindings built from the XAML already see the view
            // model.
            BindingContext = IocHelper.Resolve<AddLogViewModel>();

            InitializeComponent();
        }

        private void Handle_TargetDate(object sender, System.EventArgs args)
        {
            // Called from the XAML as an event handler.
            targetDatePicker.Focus();
        }
    }
}
