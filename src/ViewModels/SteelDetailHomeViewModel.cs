/*
 * Shows one steel and its protocols and offers edit, delete and protocol actions. Protocols are
 * kept on the SteelDetail as a JSON string in SteelProtocolsJson. NavigatedTo deserializes that
 * string into SteelProtocols and copies the list into the bound ProtocolsList. Deleting a protocol
 * updates both lists, writes the JSON back and saves the steel, so the string stays the persisted
 * form. Protocol pages receive a dictionary with the keys steel and protocol.
 */
using Newtonsoft.Json;
using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.Views.Pages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
    public class SteelDetailHomeViewModel : BaseViewModel
    {
        #region Variables

        string _steelName;
        ObservableCollection<SteelProtocol> _protocolsList;
        /// <summary>
        /// This is the steel passed on navigation, and every command acts on it, so NavigatedTo has
        /// to run with a non-null parameter before any command is used.
        /// </summary>
        SteelDetail _selectedSteel;
        #endregion

        #region Properties

        public string SteelName
        {
            get { return _steelName; }
            set { SetProperty(ref _steelName, value); }
        }

        public ObservableCollection<SteelProtocol> ProtocolsList
        {
            get { return _protocolsList; }
            set { SetProperty(ref _protocolsList, value); }
        }

        #endregion

        #region Commands

        public ICommand EditSteelCommand { get; private set; }

        public ICommand NewProtocolCommand { get; private set; }

        public ICommand SteelDeleteCommand { get; private set; }

        public ICommand ProtocolSelectedCommand { get; private set; }

        public ICommand DeleteProtocolCommand { get; private set; }

        #endregion

        #region constructor

        public SteelDetailHomeViewModel()
        {
            IsHomeSelected = true;

            EditSteelCommand = new Command(OnEditSteelClicked);
            NewProtocolCommand = new Command(OnNewProtocolClicked);
            SteelDeleteCommand = new Command(OnSteelDeleteClicked);

            ProtocolSelectedCommand = new Command<SteelProtocol>(OnProtocolSelected);
            DeleteProtocolCommand = new Command<SteelProtocol>(OnProtocolDelete);
        }

        #endregion

        #region overriden methods

        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            if(parameter != null)
            {
                _selectedSteel = (SteelDetail)parameter;

                // A null or empty JSON string leaves in place whatever SteelProtocols the object
                // already holds.
                if (!string.IsNullOrEmpty(_selectedSteel.SteelProtocolsJson))
                    _selectedSteel.SteelProtocols = JsonConvert.DeserializeObject<List<SteelProtocol>>(_selectedSteel.SteelProtocolsJson);

                if (_selectedSteel.SteelProtocols != null && _selectedSteel.SteelProtocols.Count > 0)
                {
                    IsDataEmpty = false;
                    ProtocolsList = new ObservableCollection<SteelProtocol>(_selectedSteel.SteelProtocols);
                }
                else
                {
                    // With no protocols, ProtocolsList is not replaced and keeps its earlier
                    // value, which is null on the first visit.
                    IsDataEmpty = true;
                }

                SteelName = _selectedSteel.DisplaySteelName;
            }
        }

        #endregion

        #region private methods

        private void OnEditSteelClicked()
        {
            var page = IocHelper.Resolve<CreateSteelPage>();
            App.NavigationManager.PushAsync(page, _selectedSteel);
        }

        async void OnNewProtocolClicked()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("steel", _selectedSteel);
            // This sends the same two keys as OnProtocolSelected, but with protocol set to null.
            dict.Add("protocol", null);

            var page = IocHelper.Resolve<ProtocolFirstPage>();
            await App.NavigationManager.PushAsync(page, dict);
        }

        async void OnSteelDeleteClicked()
        {
            
            var result = await DisplayAlert("", "Are you sure you want to delete?", "Yes", "Cancel");
            if (result)
            {
                IsBusy = true;
                await App.Database.DeleteSteelAsync(_selectedSteel);
                IsBusy = false;
                // The pop happens only after the delete finishes and passes true, and
                // SteelHomeViewModel.PopTo reloads its list when it receives true.
                await App.NavigationManager.PopAsync(true, null);
            }
        }


        void OnProtocolSelected(SteelProtocol protocol)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("steel", _selectedSteel);
            dict.Add("protocol", protocol);

            var page = IocHelper.Resolve<ProtocolFirstPage>();
            App.NavigationManager.PushAsync(page, dict);
        }

        void OnProtocolDelete(SteelProtocol protocol)
        {
            // The protocol is looked up by Id in the steel's own list, and nothing happens if no
            // entry matches.
            var actualProtocol = _selectedSteel.SteelProtocols.FirstOrDefault(x => x.Id == protocol.Id);

            if(actualProtocol != null)
            {
                _selectedSteel.SteelProtocols.Remove(actualProtocol);

                ProtocolsList.Remove(protocol);

                IsDataEmpty = ProtocolsList == null || ProtocolsList.Count == 0;

                // SteelProtocolsJson is rewritten from the updated list before saving, because
                // that string is what NavigatedTo reads back.
                var steelJson = JsonConvert.SerializeObject(_selectedSteel.SteelProtocols);
                _selectedSteel.SteelProtocolsJson = steelJson;

                IsBusy = true;

                // The save runs on a worker thread without being awaited, so the UI already shows
                // the protocol gone before the database write completes.
                Task.Run(async () =>
                {
                    await App.Database.SaveSteelAsync(_selectedSteel);
                    IsBusy = false;
                });
            }
        }

        #endregion
    }
}
