using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    public partial class ProtocolSecondPage : BaseContentPage
    {
        public ProtocolSecondPage()
        {
            // Context is set before InitializeComponent so XAML bindings resolve against the view
            // model on first load.
            BindingContext = IocHelper.Resolve<ProtocolSecondViewModel>();
            InitializeComponent();

        }
    }
}
