/*
 * Drives the search page, which lists either steels or quality checks depending on
 * App.IsQCEnabled. NavigatedTo loads the full list for the active mode from the database into a
 * private cache. OnPerformSearch then filters that cache by SearchKey into the bound
 * ObservableCollection, and selecting an item resolves its detail page and pushes it with the
 * item. The cache itself is never filtered, so clearing the key restores the full list without
 * another database read.
 */
using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.Views.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
    public class SearchViewModel : BaseViewModel
    {
        #region Variables

        ObservableCollection<SteelDetail> _steelList;
        /// <summary>
        /// These hold the full unfiltered lists. Each NavigatedTo loads only the list for the
        /// current mode.
        /// </summary>
        List<SteelDetail> _allSteelList;

        ObservableCollection<QualityCheck> _checkList;
        List<QualityCheck> _allCheckList;

        string _searchKey;
        #endregion

        #region Properties

        public ObservableCollection<SteelDetail> SteelList
        {
            get { return _steelList; }
            set { SetProperty(ref _steelList, value); }
        }

        public ObservableCollection<QualityCheck> CheckList
        {
            get { return _checkList; }
            set { SetProperty(ref _checkList, value); }
        }

        public string SearchKey
        {
            get { return _searchKey; }
            set { SetProperty(ref _searchKey, value); }
        }

        public ICommand PerformSearchCommand { get; private set; }

        public ICommand SteelSelectedCommand { get; private set; }

        public ICommand CheckSelectedCommand  { get; private set; }


        #endregion

        #region Constructor

        public SearchViewModel()
        {
            IsSearchSelected = true;

            PerformSearchCommand = new Command(OnPerformSearch);
            SteelSelectedCommand = new Command<SteelDetail>(OnSteelSelected);
            CheckSelectedCommand = new Command<QualityCheck>(OnCheckSelected);
        }

        #endregion

        #region overriden methods

        /// <summary>
        /// This method is async void, so navigation does not wait for the load, and IsBusy covers
        /// the database read. IsDataEmpty is touched only in the quality-check branch, where a
        /// non-null result sets it to false.
        /// </summary>
        public override async void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);
            IsBusy = true;
            if (!App.IsQCEnabled)
            {
                _allSteelList = await App.Database.GetSteelsAsync();

                if (_allSteelList != null)
                    SteelList = new ObservableCollection<SteelDetail>(_allSteelList);
            }
            else
            {

                _allCheckList = await App.Database.GetQualityChecksAsync();

                if (_allCheckList != null)
                {
                    IsDataEmpty = false;
                    CheckList = new ObservableCollection<QualityCheck>(_allCheckList);
                }
            }
            IsBusy = false;
        }

        #endregion

        #region Private Methods

        void OnPerformSearch()
        {
            if (!App.IsQCEnabled)
            {
                if (_allSteelList != null)
                {
                    if (!string.IsNullOrEmpty(SearchKey))
                    {
                        // Contains is an ordinal, case-sensitive match, so the key "S2" matches
                        // "S235" but the key "s2" does not.
                        var steelList = _allSteelList.Where(x => x.DisplaySteelName.Contains(SearchKey)).ToList();
                        SteelList = steelList != null ? new ObservableCollection<SteelDetail>(steelList) : new ObservableCollection<SteelDetail>();
                    }
                    else
                    {
                        // A null or empty key restores the whole cached list.
                        SteelList = new ObservableCollection<SteelDetail>(_allSteelList);
                    }
                }
            }
            else
            {
                if (_allCheckList != null)
                {
                    if (!string.IsNullOrEmpty(SearchKey))
                    {
                        // This uses the same case-sensitive substring match as the steel branch,
                        // but on DisplayCheckName.
                        var checkList = _allCheckList.Where(x => x.DisplayCheckName.Contains(SearchKey)).ToList();
                        CheckList = checkList != null ? new ObservableCollection<QualityCheck>(checkList) : new ObservableCollection<QualityCheck>();
                    }
                    else
                    {
                        CheckList = new ObservableCollection<QualityCheck>(_allCheckList);
                    }
                }
            }

        }

        void OnSteelSelected(SteelDetail steel)
        {
            var page = IocHelper.Resolve<SteelDetailHomePage>();
            App.NavigationManager.PushAsync(page, steel);
        }

        async void OnCheckSelected(QualityCheck check)
        {
            IsBusy = true;
            // Unlike steel selection, this awaits the push, so IsBusy stays true until navigation
            // completes.
            var page = IocHelper.Resolve<QualityCheckPage>();
            await App.NavigationManager.PushAsync(page, check);
            IsBusy = false;
        }

        #endregion
    }
}
