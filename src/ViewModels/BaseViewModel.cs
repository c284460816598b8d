/*
 * Base class for the app's view models. It provides change notification, shared busy, refresh and
 * empty flags, alert helpers, navigation hooks and tab navigation to home, settings, search and
 * help. A tab flag is set either by a subclass constructor or by a tab command; the command clears
 * all four flags, sets one, and replaces the navigation stack with the page resolved from the
 * container. Search and help open only when App.IsLicenseAvailable is true, and otherwise an alert
 * asks for the license. NavigatedTo, NavigatedFrom, PopTo and OnBackPressed are empty hooks for
 * subclasses to override.
 */
using RackLog.Utility.Helpers;
using RackLog.Views.Pages;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
	public class BaseViewModel : INotifyPropertyChanged
	{
		private bool _isBusy;
		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		} 

		private bool _isRefreshing;
		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing, value);
		}

		private bool _isDataEmpty;
		public bool IsDataEmpty
		{
			get => _isDataEmpty;
			set => SetProperty(ref _isDataEmpty, value);
		}

		private string _title;
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		private bool _isHomeSelected;
		public bool IsHomeSelected
        {
			get => _isHomeSelected;
			set => SetProperty(ref _isHomeSelected, value);
        }

		private bool _isSettingsSelected;
		public bool IsSettingsSelected
        {
			get => _isSettingsSelected;
			set => SetProperty(ref _isSettingsSelected, value);
        }

		private bool _isSearchSelected;
		public bool IsSearchSelected
		{
			get => _isSearchSelected;
			set => SetProperty(ref _isSearchSelected, value);
		}

		private bool _isHelpSelected;
		public bool IsHelpSelected
		{
			get => _isHelpSelected;
			set => SetProperty(ref _isHelpSelected, value);
		}

		public ICommand RefreshCommand { get; protected set; }
		public ICommand BackCommand { get; protected set; }
		public ICommand HomeSelectedCommand { get; protected set; }
		public ICommand SettingsSelectedCommand { get; protected set; }
		public ICommand SearchSelectedCommand { get; protected set; }
		public ICommand HelpSelectedCommand { get; protected set; }

		public BaseViewModel()
        {
			BackCommand = new Command(OnBackTapped);

			HomeSelectedCommand = new Command(OnHomeSelected);
			SettingsSelectedCommand = new Command(OnSettingsSelected);
			SearchSelectedCommand = new Command(OnSearchSelected);
			HelpSelectedCommand = new Command(OnHelpSelected);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Assigns the value and raises PropertyChanged only when it differs under
		/// EqualityComparer&lt;T&gt;.Default. For reference types that do not override Equals this
		/// is a reference comparison, so setting the same object again raises nothing. The return
		/// value tells the caller whether a change happened, and CallerMemberName supplies the
		/// calling property's name.
		/// </summary>
		protected bool SetProperty<T>(ref T storage,
			                          T value,
			                          [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value))
			{
				return false;
			}

			storage = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public virtual void NavigatedTo(object parameter = null)
        {

        }

		public virtual void NavigatedFrom()
        {

        }

		public virtual void PopTo(bool refresh, object parameter = null)
        {

        }

		// Returns handling True if already handled, false if not.
		public virtual bool OnBackPressed()
		{
			// Returning false leaves the back press to the default handling.
			return false;
		}

		protected virtual void OnBackTapped()
        {
			// Pops with refresh false and no parameter, unlike the subclass save paths, which pass
			// true.
			App.NavigationManager.PopAsync(false);
        }

		/// <summary>
		/// Both helpers show the alert through Application.Current.MainPage, so a main page must be
		/// set. The four-argument form returns true when the accept button is pressed.
		/// </summary>
		protected async Task DisplayAlert(string title, string message, string cancel)
        {
			await Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

		protected async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
			return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
        }


        #region Global Navigation Methods
		private void OnHomeSelected()
        {
			// All four flags are cleared before the new one is set, so only one tab stays
			// selected; otherwise the previous flag would remain true.
			ResetSelection();
			IsHomeSelected = true;

			var homePage = IocHelper.Resolve<HomePage>();
			App.NavigationManager.ClearNavigationAndInsertPage(homePage);
        }

        private void OnSettingsSelected()
        {
			ResetSelection();
			IsSettingsSelected = true;

			var settingsPage = IocHelper.Resolve<SettingsPage>();
			App.NavigationManager.ClearNavigationAndInsertPage(settingsPage);
        }

        private void OnSearchSelected()
        {
            // Without a license, the selection and the navigation stack stay unchanged and only
            // the alert appears.
            if (App.IsLicenseAvailable)
            {
				ResetSelection();
				IsSearchSelected = true;

				var searchPage = IocHelper.Resolve<SearchPage>();
				App.NavigationManager.ClearNavigationAndInsertPage(searchPage);
			}
            else
            {
				DisplayAlert("", "Please submit your license Id", "Ok");
			}
        }

        private void OnHelpSelected()
        {
            if (App.IsLicenseAvailable)
            {
				ResetSelection();
				IsHelpSelected = true;

				var helpPage = IocHelper.Resolve<HelpPage>();
				App.NavigationManager.ClearNavigationAndInsertPage(helpPage);
            }
            else
            {
				DisplayAlert("", "Please submit your license Id", "Ok");
			}
        }

		private void ResetSelection()
        {
			IsHomeSelected = false;
			IsSettingsSelected = false;
			IsSearchSelected = false;
			IsHelpSelected = false;
        }
        #endregion
    }
}
