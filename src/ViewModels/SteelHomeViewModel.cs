/*
 * Lists all saved steels on the home page and opens the create and detail pages. The list is
 * loaded from the database on every navigation and again whenever a page pops back with refresh
 * true, so edits and deletes made further along the stack show up here.
 */
using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.Views.Pages;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
    public class SteelHomeViewModel : BaseViewModel
    {
        #region Variables

        ObservableCollection<SteelDetail> _steelList;

        #endregion

        #region Properties

        public ObservableCollection<SteelDetail> SteelList
        {
            get { return _steelList; }
            set { SetProperty(ref _steelList, value); }
        }

        #endregion

        #region Command

        public ICommand NewSteelCommand { get; private set; }

        public ICommand SteelSelectedCommand { get; private set; }

        #endregion

        #region constructor

        public SteelHomeViewModel()
        {
            IsHomeSelected = true;

            NewSteelCommand = new Command(OnNewSteelClicked);
            SteelSelectedCommand = new Command<SteelDetail>(OnSteelSelected);
        }

        #endregion

        #region override methods

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);
            InitializeSteel();
        }

        public override void PopTo(bool refresh, object parameter = null)
        {
            // A pop without refresh keeps the current list and skips the database read.
            if (refresh)
            {
                InitializeSteel();
            }
        }

        #endregion

        #region private methods

        private async void InitializeSteel()
        {
            IsBusy = true;

            var steelList = await App.Database.GetSteelsAsync();

            IsBusy = false;

            // A null or empty result sets IsDataEmpty and leaves the previous SteelList bound.
            if (steelList != null && steelList.Any())
            {
                IsDataEmpty = false;
                SteelList = new ObservableCollection<SteelDetail>(steelList);
            }
            else
            {
                IsDataEmpty = true;
            }
        }

        private void OnNewSteelClicked()
        {
            var page = IocHelper.Resolve<CreateSteelPage>();
            // A null parameter opens the create page for a new steel, while
            // SteelDetailHomeViewModel passes an existing steel to the same page for editing.
            App.NavigationManager.PushAsync(page, null);
        }

        private void OnSteelSelected(SteelDetail steel)
        {
            var page = IocHelper.Resolve<SteelDetailHomePage>();
            App.NavigationManager.PushAsync(page, steel);
        }


        #endregion
    }
}
