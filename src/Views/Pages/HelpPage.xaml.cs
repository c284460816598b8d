using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using RackLog.Utility.Helpers;
using RackLog.ViewModels;

namespace RackLog.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HelpPage : BaseContentPage
	{
		public HelpPage()
		{
            BindingContext = IocHelper.Resolve<HelpViewModel>();

            // InitializeComponent must run before lblVersion and lblHelp are touched, since it
            // creates those named labels.
            InitializeComponent();

            lblVersion.Text = string.Format("Version {0}", AppInfo.VersionString);

            // Help text is read from the bundled file on every page construction and shown below
            // the version.
            var helpText = JsonData.JsonDataHelper.GetJsonData("Help.txt");
            lblHelp.Text = helpText;
        }
	}
}
