/*
 * Drives the home page. Each time the page is navigated to, it reloads the user with id 1 from the
 * database and uses it to set the global license flag and the current user that other view models
 * read. The steel and check commands push their pages only when a license is present, and
 * otherwise show the license alert. The web command opens the stored link in a browser.
 */
using RackLog.Models;
using RackLog.Views.Pages;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
	public class HomeViewModel : BaseViewModel
	{
		public string RackLogWebLink { get; set; }
		public string RackText { get; set; }

		public ICommand SteelCommand { get; private set; }
		public ICommand CheckCommand { get; private set; }
		public ICommand WebCommand { get; private set; }

		public HomeViewModel()
		{
			RackLogWebLink = "https://vendor.example/";
			RackText = "Renvalix Track: optisches Messsystem  für einstellbare Behälter." +
				"DIE Alternative zu unhandlichen Messarmen. Handlich, mobil und in wenigen Minuten für die Messung eingerichtet.";
			IsHomeSelected = true;
			SteelCommand = new Command(OnSteelTapped);
			CheckCommand = new Command(OnCheckTapped);
			WebCommand = new Command(OnWebTapped);
		}

		public override async void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

			// Runs on every visit, so any change to the stored user is picked up on return. Until
			// this await finishes, App.IsLicenseAvailable keeps its previous value.
			var user = await App.Database.GetUserAsync(1);
			// A missing user and a blank LicenseId both count as no license, and App.CurrentUser
			// can then be null.
			App.IsLicenseAvailable = user != null && !string.IsNullOrWhiteSpace(user.LicenseId);
			App.CurrentUser = user;
        }

        private void OnSteelTapped()
        {
			if (App.IsLicenseAvailable)
			{
				var steelHomePage = Utility.Helpers.IocHelper.Resolve<SteelHomePage>();
				App.NavigationManager.PushAsync(steelHomePage);
			}
            else
            {
				DisplayAlert("", "Please submit your license Id", "Ok");
			}
        }

        private void OnCheckTapped()
        {
			if (App.IsLicenseAvailable)
			{
				var qualityCheckHomePage = Utility.Helpers.IocHelper.Resolve<QualityCheckHomePage>();
				App.NavigationManager.PushAsync(qualityCheckHomePage);
			}
            else
            {
				DisplayAlert("", "Please submit your license Id", "Ok");
			}
		}

		private async void OnWebTapped()
        {
			// SystemPreferred opens an in-app browser view where the platform offers one, and the
			// default browser otherwise.
			await Browser.OpenAsync(new Uri(RackLogWebLink), BrowserLaunchMode.SystemPreferred);
        }
    }
}
