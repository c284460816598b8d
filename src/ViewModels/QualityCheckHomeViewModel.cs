/*
 * Lists saved quality checks from the app database and opens the editing page, either blank or
 * with a chosen check passed as the navigation parameter. The list loads on first navigation and
 * again whenever a pop back asks for a refresh, which the edit page does when it closes. Deletion
 * asks for confirmation, updates the visible list and the empty flag at once, then removes the
 * record from the database in the background.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.Views.Pages;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
    public class QualityCheckHomeViewModel : BaseViewModel
    {
        ObservableCollection<QualityCheck> _checkList;
        public ObservableCollection<QualityCheck> CheckList
        {
            get => _checkList;
            set => SetProperty(ref _checkList, value);
        }

        public ICommand NewCheckCommand { get; private set; }
        public ICommand CheckSelectedCommand { get; private set; }
        public ICommand DeleteCheckCommand { get; private set; }


        public QualityCheckHomeViewModel()
        {
            IsHomeSelected = true;

            NewCheckCommand = new Command(OnNewCheckClicked);
            CheckSelectedCommand = new Command<QualityCheck>(OnCheckSelected);
            DeleteCheckCommand = new Command<QualityCheck>(OnDeleteSelected);
        }

        #region Lifecycle

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            InitializeCheck();
        }

        public override void PopTo(bool refresh, object parameter = null)
        {
            if (refresh)
            {
                InitializeCheck();
            }
        }

        #endregion

        #region Initializer
        /// <summary>
        /// Async void so the lifecycle methods can start it without waiting. On a null or empty
        /// result only IsDataEmpty changes, and CheckList keeps whatever it held before.
        /// </summary>
        async void InitializeCheck()
        {
            IsBusy = true;
            var checkList = await App.Database.GetQualityChecksAsync();
            IsBusy = false;

            if (checkList != null && checkList.Any())
            {
                IsDataEmpty = false;
                CheckList = new ObservableCollection<QualityCheck>(checkList);
            }
            else
            {
                IsDataEmpty = true;
            }
        }
        #endregion

        #region Command Events

        async void OnNewCheckClicked()
        {
            IsBusy = true;
            // IsBusy stays set here; the reload after a pop with refresh set runs InitializeCheck,
            // which clears it.
            var page = IocHelper.Resolve<QualityCheckPage>();
            await App.NavigationManager.PushAsync(page);
        }

        async void OnCheckSelected(QualityCheck check)
        {
            IsBusy = true;

            var page = IocHelper.Resolve<QualityCheckPage>();
            await App.NavigationManager.PushAsync(page, check);
        }

        async void OnDeleteSelected(QualityCheck check)
        {
            if (await DisplayAlert("", "Are you sure you want to delete?", "Yes", "Cancel"))
            {
                // The row leaves the visible list before the database delete runs, so the page
                // updates without waiting on storage.
                CheckList.Remove(check);

                IsDataEmpty = CheckList ==null || CheckList?.Count == 0;

                IsBusy = true;
                await Task.Run(async () =>
                {
                    await App.Database.DeleteQualityCheckAsync(check);
                });

                IsBusy = false;
            }
        }

        #endregion
    }
}
