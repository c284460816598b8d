using RackLog.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RackLog.DependencyInjection;
using Plugin.Media;
using Plugin.Media.Abstractions;
using RackLog.Utility.Extensions;
using Xamarin.Forms.Xaml.Internals;
using View = Xamarin.Forms.View;

namespace RackLog.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSteelPage : BaseContentPage
    {
        public CreateSteelPage()
        {
            // Template rows find AddInputCommand and AddPhoneCommand through this page's
            // BindingContext, so it must expose both commands.
            InitializeComponent();
        }
    }
}
