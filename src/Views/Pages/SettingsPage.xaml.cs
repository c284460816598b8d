/*
 * Builds the settings page and binds it to a SettingsViewModel obtained from IocHelper.
 */
using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        public SettingsPage()
        {
            // The binding context is set before InitializeComponent so that XAML bindings have
            // their source when they are created.
            BindingContext = IocHelper.Resolve<SettingsViewModel>();
            this.InitializeComponent();
        }
    }
}
