/*
 * Handles the second step of a protocol: it receives the steel and protocol objects from the first
 * page and changes them in place. Log and comment commands push AddLogPage with a dictionary of
 * protocol, log, edit flag and comment, while the result and accepted-component commands pass the
 * protocol alone. The participant photo, comment deletion, PDF sharing and refreshing returns
 * through PopTo all call SaveToDatabase. That method numbers logs and comments and stores every
 * protocol of the steel as JSON. PDFs from PdfHelper are either opened through IFileService or
 * written to the cache directory and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Newtonsoft.Json;

using Xamarin.Forms;

using RackLog.Services.Document;

using RackLog.Models;
using RackLog.Utility.Helpers;
using RackLog.Views.Pages;

namespace RackLog.ViewModels
{
    /// <summary>
    /// Manages Business Logic for ProtocolSecondPage
    /// </summary>
    public class ProtocolSecondViewModel : BaseViewModel
    {
        #region Private Properties

        private SteelProtocol _selectedProtocol;
        /// <summary>
        /// Holds the protocol list that SaveToDatabase serializes; SelectedProtocol is expected to
        /// be one of its entries, as the first page adds it before navigating here.
        /// </summary>
        private SteelDetail _selectedSteel;

        #endregion

        #region Public Properties

        public SteelProtocol SelectedProtocol
        {
            set
            {
                SetProperty(ref _selectedProtocol, value);
            }
            get 
            {
                return _selectedProtocol;
            }
        }

        public List<string> PictureTypeList { get; set; }

        #endregion

        #region Commands

        public ICommand NewLogCommand { get; private set; }

        public ICommand ResultCommand { get; private set; }

        public ICommand ParticipantCaptureCommand { get; private set; }

        public ICommand DownloadPdfCommand { get; private set; }

        public ICommand SharePdfCommand { get; private set; }

        public ICommand AddCommentCommand { get; private set; }

        public ICommand DeleteCommentCommand { get; private set; }

        public ICommand CommentSelectedCommand { get; private set; }

        public ICommand AcceptedComponentsCommand { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes ProtocolSecondViewModel class
        /// </summary>
        public ProtocolSecondViewModel()
        {
            IsHomeSelected = true;

            PictureTypeList = new List<string>() { "Protokollpunkt / Bild getrennt", "Protokollpunkt / Bild zusammen" };

            NewLogCommand = new Command(OnNewLogClicked);
            ResultCommand = new Command(OnResultClicked);
            ParticipantCaptureCommand = new Command(OnParticipantCaptureClicked);
            DownloadPdfCommand = new Command(OnDownloadPdfClicked);
            SharePdfCommand = new Command(OnSharePdfClicked);
            AddCommentCommand = new Command<SteelLog>(OnAddCommentClicked);
            DeleteCommentCommand = new Command<Comment>(OnDeleteCommentClicked);
            CommentSelectedCommand = new Command<Comment>(OnCommentSelected);
            AcceptedComponentsCommand = new Command(OnAcceptedComponentsClicked);
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Needs both "steel" and "protocol" keys, because the dictionary indexer throws on a
        /// missing key; a null parameter keeps the earlier state.
        /// </summary>
        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            if (parameter != null)
            {
                var viewModelParameter = (Dictionary<string, object>)parameter;
                _selectedSteel = (SteelDetail)viewModelParameter["steel"];
                SelectedProtocol = (SteelProtocol)viewModelParameter["protocol"];
            }
        }

        /// <summary>
        /// With refresh set, the current logs are saved before the protocol is swapped.
        /// SaveToDatabase is async void, so only its part before the first await, the renumbering
        /// and the JSON snapshot, is sure to run before the next lines. Going through null makes
        /// the second assignment a change even when the same object comes back. The parameter must
        /// be a SteelProtocol or null.
        /// </summary>
        public override void PopTo(bool refresh, object parameter = null)
        {
            if (refresh)
            {
                SaveToDatabase();
                SelectedProtocol = null;
                SelectedProtocol = (SteelProtocol)parameter;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// All four keys are added, with null log and comment for a brand-new log; the push is not
        /// awaited.
        /// </summary>
        private void OnNewLogClicked()
        {
            var viewModelParameter = new Dictionary<string, object>();
            viewModelParameter.Add("protocol", SelectedProtocol);
            viewModelParameter.Add("log", null);
            viewModelParameter.Add("isEdit", false);
            viewModelParameter.Add("comment", null);

            var addLogDetailPage = IocHelper.Resolve<AddLogPage>();
            App.NavigationManager.PushAsync(addLogDetailPage, viewModelParameter);
        }

        /// <summary>
        /// Unlike the log commands, these pass the protocol itself rather than a dictionary.
        /// </summary>
        private void OnResultClicked()
        {
            var resultProceedPage = IocHelper.Resolve<ResultOrProceedPage>();
            App.NavigationManager.PushAsync(resultProceedPage, SelectedProtocol);
        }

        private void OnAcceptedComponentsClicked()
        {
            var acceptedComponentPage = IocHelper.Resolve<AcceptedComponentPage>();
            App.NavigationManager.PushAsync(acceptedComponentPage, SelectedProtocol);
        }

        /// <summary>
        /// A cancelled pick keeps the old photo and its flag, and nothing is saved in that case.
        /// </summary>
        private async void OnParticipantCaptureClicked()
        {
            try
            {
                //Open Gallery or photo to select an option
                byte[] byteArray = null;

                var source = await DisplayAlert("Select Image Source", "", "Open Camera", "Open Gallery");

                IsBusy = true;
                if (source)
                {
                    byteArray = await App.MediaService.TakePhotoAsync();
                }
                else
                {
                    byteArray = await App.MediaService.PickPhotoAsync();
                }
                IsBusy = false;

                // Unlike the first page's side photos, which wait for Continue, the participant
                // photo is saved at once.
                if (byteArray != null)
                {
                    SelectedProtocol.IsParticipantsCaptured = true;
                    SelectedProtocol.ParticipantsImageBase64String = System.Convert.ToBase64String(byteArray);
                    SaveToDatabase();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        private void OnDownloadPdfClicked()
        {
            // Built from the in-memory objects without saving first; a null or empty byte array
            // counts as failure.
            var pdfResult = PdfHelper.GeneratePdf(_selectedSteel, SelectedProtocol, App.CurrentUser, SelectedProtocol.PdfName, null);

            if (pdfResult != null && pdfResult.Length != 0)
            {
                IFileService pdfService = Xamarin.Forms.DependencyService.Get<IFileService>();
                string assetName = $"{SelectedProtocol.PdfName}.pdf";
                pdfService.SaveAndOpenFile(pdfResult, assetName);
            }
            else
            {
                DisplayAlert("", "Permissions denied. Failed to generate pdf", "Retry");
            }
        }

        private async void OnSharePdfClicked()
        {
            IsBusy = true;

            // Saving is started but not awaited, so the PDF below is built from objects that
            // already carry the new prefixes.
            SaveToDatabase();
            var pdfResult = PdfHelper.GeneratePdf(_selectedSteel, SelectedProtocol, App.CurrentUser, SelectedProtocol.PdfName, null);

            IsBusy = false;

            if (pdfResult != null && pdfResult.Length != 0)
            {
                //This will create a copy in cache directory
                string fileName = $"{SelectedProtocol.PdfName}.pdf";
                string filePath = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, fileName);

                // WriteAllBytes replaces an earlier file of the same name, so sharing again sends
                // the current PDF.
                File.WriteAllBytes(filePath, pdfResult);

                await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareFileRequest
                {
                    Title = SelectedProtocol.PdfName,
                    File = new Xamarin.Essentials.ShareFile(filePath)
                });
            }
            else
            {
                await DisplayAlert("", "Permissions denied. Failed to generate pdf", "Retry");
            }
        }

        private void OnAddCommentClicked(SteelLog steelLog)
        {
            // The log's Comments field carries the editor text into AddLogPage. It is emptied here
            // for a new comment and filled with the chosen comment's text in OnCommentSelected.
            // This changes the log object itself.
            steelLog.Comments = null;
            var viewModelParameter = new Dictionary<string, object>();
            viewModelParameter.Add("protocol", SelectedProtocol);
            viewModelParameter.Add("log", steelLog);
            viewModelParameter.Add("isEdit", false);
            viewModelParameter.Add("comment", null);

            var addLogPage = IocHelper.Resolve<AddLogPage>();
            App.NavigationManager.PushAsync(addLogPage, viewModelParameter);
        }

        private async void OnDeleteCommentClicked(Comment comment)
        {
            var isDelete = await DisplayAlert("", "Are you sure you want to delete?", "Yes", "Cancel");
            if (isDelete)
            {
                // The comment must belong to one of the protocol's logs, and each log checked
                // needs a non-null CommentsList, or this line or the next throws.
                var steelLog = SelectedProtocol.ProtocolLogs.FirstOrDefault(x => x.CommentsList.FirstOrDefault(y => y.Id == comment.Id) != null);
                steelLog.CommentsList.Remove(comment);

                // Example: logs 1, 2 and 3, where log 2 holds one comment. Deleting it removes log
                // 2, and the save renumbers the old log 3 as "2".
                if (steelLog.CommentsList.Count == 0)
                {
                    SelectedProtocol.ProtocolLogs.Remove(steelLog);
                }

                SaveToDatabase();
            }
        }

        private void OnCommentSelected(Comment comment)
        {
            // Same lookup as in deletion; isEdit true and the comment object send AddLogPage into
            // editing that comment.
            var steelLog = SelectedProtocol.ProtocolLogs.FirstOrDefault(x => x.CommentsList.FirstOrDefault(y => y.Id == comment.Id) != null);
            steelLog.Comments = comment.Comments;

            var viewModelParameter = new Dictionary<string, object>();
            viewModelParameter.Add("protocol", SelectedProtocol);
            viewModelParameter.Add("log", steelLog);
            viewModelParameter.Add("isEdit", true);
            viewModelParameter.Add("comment", comment);

            var addLogPage = IocHelper.Resolve<AddLogPage>();
            App.NavigationManager.PushAsync(addLogPage, viewModelParameter);
        }

        /// <summary>
        /// Async void, so callers go on without waiting and cannot catch a failed save; renumbering
        /// and serialization run before the first await.
        /// </summary>
        private async void SaveToDatabase()
        {
            IsBusy = true;

            var protocolLogs = SelectedProtocol.ProtocolLogs;
            if (protocolLogs != null && protocolLogs.Count > 0)
            {
                foreach (var protocolLog in protocolLogs)
                {
                    // Prefixes are 1-based list positions, rebuilt on every save so gaps close
                    // after a deletion.
                    protocolLog.Prefix = $"{protocolLogs.IndexOf(protocolLog) + 1}";

                    var protocolComments = protocolLog.CommentsList;
                    if (protocolComments != null && protocolComments.Count > 0)
                    {
                        foreach (var comment in protocolComments)
                        {
                            // The third comment of the second log becomes "2.3".
                            comment.Prefix = $"{protocolLogs.IndexOf(protocolLog) + 1}.{protocolComments.IndexOf(comment) + 1}";
                        }
                    }
                }
            }

            // SelectedProtocol is saved by being one of the steel's protocols, which are all
            // serialized into one JSON string.
            var jsonResult = JsonConvert.SerializeObject(_selectedSteel.SteelProtocols);
            _selectedSteel.SteelProtocolsJson = jsonResult;

            await App.Database.SaveSteelAsync(_selectedSteel);

            IsBusy = false;
        }

        #endregion
    }
}
