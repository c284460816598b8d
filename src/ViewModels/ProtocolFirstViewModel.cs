/*
 * Drives the first step of filling in a protocol for one steel item. NavigatedTo takes the steel
 * and, when editing, an existing protocol from a dictionary, then fills in the date and shows the
 * stored photos. Five capture commands share HandleImageCapture, which writes each photo to the
 * protocol as Base64 text and to a preview ImageSource. Nothing reaches the database until
 * OnContinueClicked. It checks the mandatory fields and duplicate statuses, adds the protocol to
 * the steel's list, names the PDF, stores all protocols as JSON and passes the same steel and
 * protocol objects to the second page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Xamarin.Forms;

using Newtonsoft.Json;

using RackLog.Models;
using RackLog.Views.Pages;
using System.IO;

using RackLog.Utility.Helpers;

namespace RackLog.ViewModels
{
    /// <summary>
    /// Manages Business Logic for ProtocolFirstPage
    /// </summary>
    public class ProtocolFirstViewModel : BaseViewModel
    {
        #region Private Properties

        /// <summary>
        /// Set on each NavigatedTo from the "steel" entry; OnContinueClicked reads and saves it, so
        /// navigation with a parameter must come before Continue.
        /// </summary>
        private SteelDetail _selectedSteel;
        /// <summary>
        /// Starts as a blank protocol for the create case; NavigatedTo replaces it with the passed
        /// protocol when editing.
        /// </summary>
        private SteelProtocol _steelProtocol = new SteelProtocol();
        /// <summary>
        /// Defaults to today; the protocol keeps the date only as text, copied over by
        /// OnTargetDateChanged.
        /// </summary>
        private DateTime _targetDate = DateTime.Today;
        /// <summary>
        /// The image sources are previews only; what is kept with the protocol is its Base64
        /// strings.
        /// </summary>
        private ImageSource _frontImageSource;
        private ImageSource _rightImageSource;
        private ImageSource _leftImageSource;
        private ImageSource _behindImageSource;
        private ImageSource _isoImageSource;

        /// <summary>
        /// Set once an existing protocol is passed in, it turns off the duplicate-status check in
        /// OnContinueClicked, and nothing here sets it back to false.
        /// </summary>
        private bool _isEditMode;

        #endregion

        #region Public Properties

        public string InfoText { get; set; }

        public SteelProtocol SteelProtocol
        {
            set
            {
                SetProperty(ref _steelProtocol, value);
            }
            get
            {
                return _steelProtocol;
            }
        }

        public DateTime TargetDate
        {
            set
            {
                SetProperty(ref _targetDate, value);
            }
            get
            {
                return _targetDate;
            }
        }

        public ImageSource FrontImageSource
        {
            set
            {
                SetProperty(ref _frontImageSource, value);
            }
            get
            {
                return _frontImageSource;
            }
        }

        public ImageSource RightImageSource
        {
            set
            {
                SetProperty(ref _rightImageSource, value);
            }
            get
            {
                return _rightImageSource;
            }
        }

        public ImageSource LeftImageSource
        {
            set
            {
                SetProperty(ref _leftImageSource, value);
            }
            get
            {
                return _leftImageSource;
            }
        }

        public ImageSource BehindImageSource
        {
            set
            {
                SetProperty(ref _behindImageSource, value);
            }
            get
            {
                return _behindImageSource;
            }
        }

        public ImageSource IsoImageSource
        {
            set
            {
                SetProperty(ref _isoImageSource, value);
            }
            get
            {
                return _isoImageSource;
            }
        }

        /// <summary>
        /// Holds a list for protocol status
        /// </summary>
        public List<string> StatusList { get; set; }

        #endregion

        #region Commands

        public ICommand FrontCaptureCommand { get; private set; }

        public ICommand RightCaptureCommand { get; private set; }

        public ICommand LeftCaptureCommand { get; private set; }

        public ICommand BehindCaptureCommand { get; private set; }

        public ICommand LsoCaptureCommand { get; private set; }

        public ICommand ContinueCommand { get; private set; }

        public ICommand TargetDateSelectedCommand { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes ProtocolFirstViewModel class
        /// </summary>
        public ProtocolFirstViewModel()
        {
            IsHomeSelected = true;

            InfoText = "die ausgelegte Teilnehmerliste kann in einem späteren Menupunkt abfotografiert werder. Alternativ Hinweistext im Kasten mit Teilnehmernamen überschreiben.";
            // "Other" is matched literally in OnContinueClicked, where it makes OtherStatus
            // mandatory and puts OtherStatus into the duplicate check and the PDF name.
            StatusList = new List<string>() { "Prototype", "Änderungsschleife", "Serienabnahme", "Other" };

            TargetDateSelectedCommand = new Command(OnTargetDateChanged);
            FrontCaptureCommand = new Command(OnFrontCaptureClicked);
            RightCaptureCommand = new Command(OnRightCaptureClicked);
            LeftCaptureCommand = new Command(OnLeftCaptureClicked);
            BehindCaptureCommand = new Command(OnBehindCaptureClicked);
            LsoCaptureCommand = new Command(OnLsoCaptureClicked);

            ContinueCommand = new Command(OnContinueClicked);
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Expects a Dictionary&lt;string, object&gt; with both a "steel" and a "protocol" key. The
        /// protocol value may be null for a new protocol, but a missing key makes the indexer
        /// throw. A null parameter leaves all state as it was.
        /// </summary>
        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            if (parameter != null)
            {
                var viewModelParameter = (Dictionary<string, object>)parameter;
                _selectedSteel = (SteelDetail)viewModelParameter["steel"];
                if (viewModelParameter["protocol"] != null)
                {
                    SteelProtocol = (SteelProtocol)viewModelParameter["protocol"];
                    // ParseExact uses the same App.DateFormat that OnTargetDateChanged writes
                    // with, so a stored date string in any other form throws a FormatException
                    // here.
                    TargetDate = DateTime.ParseExact(SteelProtocol.TargetDate, App.DateFormat, null);
                    _isEditMode = true;
                }

                // Refreshed on every visit, so an edited protocol takes the steel's current
                // display name.
                SteelProtocol.Title = _selectedSteel.DisplaySteelName;
                // Pushes TargetDate (today, or the stored date of an edited protocol) into the
                // protocol so the date string is never left empty when the picker is never touched.
                OnTargetDateChanged();
                // Runs after the protocol is settled, since it reads the capture flags and Base64
                // strings of whichever protocol is now current.
                LoadImages();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called both by the date picker command and by NavigatedTo; it overwrites the protocol's
        /// date text with TargetDate in App.DateFormat.
        /// </summary>
        private void OnTargetDateChanged()
        {
            SteelProtocol.TargetDate = TargetDate.ToString(App.DateFormat);
        }

        /// <summary>
        /// Rebuilds previews only for sides whose capture flag is set; a side without the flag
        /// keeps whatever ImageSource the property already held. A string that is not valid Base64
        /// makes Convert throw a FormatException that NavigatedTo does not catch.
        /// </summary>
        private void LoadImages()
        {
            if (SteelProtocol.IsFrontCaptured)
            {
                byte[] imageByteArray = System.Convert.FromBase64String(SteelProtocol.FrontImageBase64String);
                // The closure makes a new stream on every call, so the image can be read again.
                FrontImageSource = ImageSource.FromStream(() => new MemoryStream(imageByteArray));
            }

            if (SteelProtocol.IsRightCaptured)
            {
                byte[] imageByteArray = System.Convert.FromBase64String(SteelProtocol.RightImageBase64String);
                RightImageSource = ImageSource.FromStream(() => new MemoryStream(imageByteArray));
            }

            if (SteelProtocol.IsLeftCaptured)
            {
                byte[] imageByteArray = System.Convert.FromBase64String(SteelProtocol.LeftImageBase64String);
                LeftImageSource = ImageSource.FromStream(() => new MemoryStream(imageByteArray));
            }

            if (SteelProtocol.IsBehindCaptured)
            {
                byte[] imageByteArray = System.Convert.FromBase64String(SteelProtocol.BehindImageBase64String);
                BehindImageSource = ImageSource.FromStream(() => new MemoryStream(imageByteArray));
            }

            if (SteelProtocol.IsLsoCaptured)
            {
                byte[] imageByteArray = System.Convert.FromBase64String(SteelProtocol.LsoImageBase64String);
                IsoImageSource = ImageSource.FromStream(() => new MemoryStream(imageByteArray));
            }
        }

        private void OnFrontCaptureClicked()
        {
            HandleImageCapture(ImageCapture.Front);
        }

        private void OnRightCaptureClicked()
        {
            HandleImageCapture(ImageCapture.Right);
        }

        private void OnLeftCaptureClicked()
        {
            HandleImageCapture(ImageCapture.Left);
        }

        private void OnBehindCaptureClicked()
        {
            HandleImageCapture(ImageCapture.Behind);
        }

        private void OnLsoCaptureClicked()
        {
            HandleImageCapture(ImageCapture.Lso);
        }

        /// <summary>
        /// Shared by all five sides. It is async void, so the catch block is the only place its
        /// exceptions are handled; they are shown to the user.
        /// </summary>
        private async void HandleImageCapture(ImageCapture imageCapture)
        {
            try
            {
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
                // If a media call throws, the catch block runs and resets IsBusy.
                IsBusy = false;

                // Each case writes three things for one side: the flag that LoadImages reads, the
                // Base64 text stored with the protocol, and a preview built from the same bytes.
                // The Lso case fills IsoImageSource.
                switch (imageCapture)
                {
                    case ImageCapture.Front:
                        // A cancelled pick (null bytes) keeps the earlier photo of that side, as
                        // the on-screen preview does.
                        if (byteArray != null)
                        {
                            SteelProtocol.IsFrontCaptured = true;
                            SteelProtocol.FrontImageBase64String = System.Convert.ToBase64String(byteArray);
                            FrontImageSource = ImageSource.FromStream(() => new MemoryStream(byteArray));
                        }
                        break;
                    case ImageCapture.Right:
                        if (byteArray != null)
                        {
                            SteelProtocol.IsRightCaptured = true;
                            SteelProtocol.RightImageBase64String = System.Convert.ToBase64String(byteArray);
                            RightImageSource = ImageSource.FromStream(() => new MemoryStream(byteArray));
                        }
                        break;
                    case ImageCapture.Left:
                        if (byteArray != null)
                        {
                            SteelProtocol.IsLeftCaptured = true;
                            SteelProtocol.LeftImageBase64String = System.Convert.ToBase64String(byteArray);
                            LeftImageSource = ImageSource.FromStream(() => new MemoryStream(byteArray));
                        }
                        break;
                    case ImageCapture.Behind:
                        if (byteArray != null)
                        {
                            SteelProtocol.IsBehindCaptured = true;
                            SteelProtocol.BehindImageBase64String = System.Convert.ToBase64String(byteArray);
                            BehindImageSource = ImageSource.FromStream(() => new MemoryStream(byteArray));
                        }
                        break;
                    case ImageCapture.Lso:
                        if (byteArray != null)
                        {
                            SteelProtocol.IsLsoCaptured = true;
                            SteelProtocol.LsoImageBase64String = System.Convert.ToBase64String(byteArray);
                            IsoImageSource = ImageSource.FromStream(() => new MemoryStream(byteArray));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Reached when the dialog or a media call throws; IsBusy is reset here because the
                // normal reset was skipped.
                System.Console.WriteLine(ex.Message);
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Order matters: validate, check duplicates, make sure the protocol is in the steel's
        /// list, name the PDF, then serialize and save, so the stored JSON already holds the list
        /// entry and the PDF name.
        /// </summary>
        private async void OnContinueClicked()
        {
            // Status and Place are always required, and OtherStatus is required only when Status
            // is "Other". For example, Status "Other" with an empty OtherStatus stops here.
            if (string.IsNullOrWhiteSpace(SteelProtocol.Status) ||
                string.IsNullOrWhiteSpace(SteelProtocol.Place) ||
                (SteelProtocol.Status == "Other" && string.IsNullOrWhiteSpace(SteelProtocol.OtherStatus)))
            {
                await DisplayAlert("", "Please enter the mandatory details", "Ok");
                return;
            }

            // Only new protocols are checked. The protocol itself is skipped by Id, since it is
            // already in the list if Continue ran before. Example: the steel holds a "Prototype"
            // protocol, so a new "Prototype" is refused. A new "Other" with OtherStatus "B" passes
            // when the only "Other" protocol has OtherStatus "A".
            if (!string.IsNullOrWhiteSpace(SteelProtocol.Status) && !_isEditMode)
            {
                var sameProtocol = _selectedSteel.SteelProtocols?.FirstOrDefault(x => x.Id != SteelProtocol.Id &&
                ((x.Status != "Other" && x.Status == SteelProtocol.Status) ||
                (x.Status == "Other" && x.OtherStatus == SteelProtocol.OtherStatus)));

                if (sameProtocol != null)
                {
                    await DisplayAlert("", "One record already exists for the status", "Ok");
                    return;
                }
            }

            // The list can be null on a steel with no protocols yet; the ?. in the duplicate check
            // covers the same case.
            if (_selectedSteel.SteelProtocols == null)
            {
                _selectedSteel.SteelProtocols = new List<SteelProtocol>();
            }

            // Adds by Id rather than by reference, so an edited protocol or a second press of
            // Continue does not add the protocol twice.
            if (_selectedSteel.SteelProtocols.FirstOrDefault(x => x.Id == SteelProtocol.Id) == null)
            {
                _selectedSteel.SteelProtocols.Add(SteelProtocol);
            }

            // Joins with underscores the status (OtherStatus when the status is "Other"), the
            // container number, the component name and the date text. For Status "Prototype",
            // container "12" and component "Frame", the name ends in "_Prototype_12_Frame_"
            // followed by the date text. The second page uses it as file name and share title.
            SteelProtocol.PdfName = $"RackLog_App_Protokoll_{(SteelProtocol.Status != "Other" ? SteelProtocol.Status : SteelProtocol.OtherStatus)}_{_selectedSteel.ContainerNumber}_{_selectedSteel.ComponentName}_{SteelProtocol.TargetDate}";

            // Serializes every protocol of the steel, not just this one, because the steel stores
            // its protocols as a single JSON string.
            var jsonResult = JsonConvert.SerializeObject(_selectedSteel.SteelProtocols);
            _selectedSteel.SteelProtocolsJson = jsonResult;
            //Save data to database
            IsBusy = true;
            await App.Database.SaveSteelAsync(_selectedSteel);
            IsBusy = false;

            // The same steel and protocol instances are passed on, so changes made on the second
            // page act on the objects held in this list.
            var viewModelParameter = new Dictionary<string, object>();
            viewModelParameter.Add("steel", _selectedSteel);
            viewModelParameter.Add("protocol", SteelProtocol);
            var protocolSecondPage = IocHelper.Resolve<ProtocolSecondPage>();
            await App.NavigationManager.PushAsync(protocolSecondPage, viewModelParameter);
        }

        #endregion
    }
}
