using RackLog.Utility.Helpers;
using RackLog.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RackLog.Views.Pages
{
    public partial class AcceptedComponentPage : BaseContentPage
    {
        public AcceptedComponentPage()
        {
            // The view model is assigned before InitializeComponent, so bindings declared in the
            // XAML already have it when they are created.
            BindingContext = IocHelper.Resolve<AcceptedComponentViewModel>();
            InitializeComponent();

        }
    }
}
