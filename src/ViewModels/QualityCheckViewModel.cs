/*
 * Edits one quality check record bound to the page. NavigatedTo takes either a stored check passed
 * in by the home list, rebuilding its feature and part-number lists from JSON and its answer flags
 * and date from stored strings, or a fresh template read from a bundled JSON file. Initialize then
 * exposes the features, writes the date and decodes saved photos. While editing, answers live in
 * view-model booleans and are written back as response strings only in OnBackTapped, which saves
 * and then pops with a refresh. Saving and PDF output require an SLT container number; PDFs are
 * either opened locally or shared from the cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using RackLog.JsonData;
using RackLog.Models;
using RackLog.Services.Document;
using RackLog.Utility.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RackLog.ViewModels
{
    public class QualityCheckViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty record so bindings have a target before NavigatedTo replaces it.
        /// </summary>
        QualityCheck _qualityCheck = new QualityCheck();
        public QualityCheck QualityCheck
        {
            get => _qualityCheck;
            set => SetProperty(ref _qualityCheck, value);
        }

        ObservableCollection<Feature> _featureList;
        public ObservableCollection<Feature> FeatureList
        {
            get => _featureList;
            set => SetProperty(ref _featureList, value);
        }

        /// <summary>
        /// Each answer group works as a radio set that can also be cleared: a click handler clears
        /// the other members and toggles its own, so at most one flag per group is true and none is
        /// allowed.
        /// </summary>
        bool _isDefectFoundNo;
        bool _isDefectFoundYes;
        bool _isSampleAcceptedNo;
        bool _isSampleAcceptedYes;
        bool _isSampleAcceptedRestriction;
        ImageSource _a1ImageSource;
        ImageSource _a3ImageSource;

        /// <summary>
        /// Defaults to today; for a stored check NavigatedTo overwrites it from ReportDate.
        /// </summary>
        DateTime _targetDate = DateTime.Today;

        public ImageSource A1ImageSource
        {
            get => _a1ImageSource;
            set => SetProperty(ref _a1ImageSource, value);
        }

        public ImageSource A3ImageSource
        {
            get => _a3ImageSource;
            set => SetProperty(ref _a3ImageSource, value);
        }

        public bool IsDefectFoundNo
        {
            get => _isDefectFoundNo;
            set => SetProperty(ref _isDefectFoundNo, value);
        }

        public bool IsDefectFoundYes
        {
            get => _isDefectFoundYes;
            set => SetProperty(ref _isDefectFoundYes, value);
        }

        public bool IsSampleAcceptedRestriction
        {
            get => _isSampleAcceptedRestriction;
            set => SetProperty(ref _isSampleAcceptedRestriction, value);
        }

        public bool IsSampleAcceptedYes
        {
            get => _isSampleAcceptedYes;
            set => SetProperty(ref _isSampleAcceptedYes, value);
        }
        public bool IsSampleAcceptedNo
        {
            get => _isSampleAcceptedNo;
            set => SetProperty(ref _isSampleAcceptedNo, value);
        }


        /// <summary>
        /// Filled in the constructor with the names of four ReportTypeEnum values, in declaration
        /// order as listed there.
        /// </summary>
        public List<string> ReportTypeList { get; set; }
        public DateTime TargetDate
        {
            get => _targetDate;
            set => SetProperty(ref _targetDate, value);
        }

        public ICommand OkCommand { get; private set; }
        public ICommand NotOkCommand { get; private set; }
        public ICommand NotAccessibleCommand { get; private set; }
        public ICommand NotRelCommand { get; private set; }

        public ICommand DefectNoCommand { get; private set; }
        public ICommand DefectYesCommand { get; private set; }
        public ICommand SampleAcceptedYesCommand { get; private set; }
        public ICommand SampleAcceptedNoCommand { get; private set; }
        public ICommand SampleAcceptedRestrictionCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand ReportDateSelectedCommand { get; private set; }

        public ICommand A1CaptureCommand { get; private set; }
        public ICommand A3CaptureCommand { get; private set; }
        public ICommand MunichCommand { get; private set; }
        public ICommand SalzgitterCommand { get; private set; }
        public ICommand KrakowCommand { get; private set; }
        public ICommand SteyrCommand { get; private set; }
        public ICommand OtherFactoryCommand { get; private set; }
        public ICommand AddInputCommand { get; private set; }
        public ICommand DeleteInputCommand { get; private set; }
        public ICommand ResubmissionCommand { get; private set; }
        public ICommand AgreedCommand { get; private set; }
        public ICommand AddMetricCommand { get; private set; }
        public ICommand DeleteMetricCommand { get; private set; }
        public ICommand DownloadPdfCommand { get; private set; }
        public ICommand SharePdfCommand { get; private set; }

        /// <summary>
        /// IsBusy is raised here and cleared only at the end of Initialize, so the page reads as
        /// busy until NavigatedTo has loaded a record.
        /// </summary>
        public QualityCheckViewModel()
        {
            IsBusy = true;
            IsHomeSelected = true;

            ReportTypeList = new List<string>() {
                (ReportTypeEnum.Prototyp).ToString(),
                (ReportTypeEnum.Vorserie).ToString(),
                (ReportTypeEnum.Serie).ToString(),
                (ReportTypeEnum.Umbau).ToString() };

            // Metric commands receive the tapped metric as their parameter, while the answer
            // commands below take none because they act on this view model's own booleans.
            OkCommand = new Command<Metric>(OnOkClicked);
            NotOkCommand = new Command<Metric>(OnNotOkClicked);
            NotAccessibleCommand = new Command<Metric>(OnNotAccessibleClicked);
            NotRelCommand = new Command<Metric>(OnNotRelClicked);

            DefectNoCommand = new Command(OnDefectNoClicked);
            DefectYesCommand = new Command(OnDefectYesClicked);
            SampleAcceptedYesCommand = new Command(OnAcceptedYesClicked);
            SampleAcceptedNoCommand = new Command(OnAcceptedNoClicked);
            SampleAcceptedRestrictionCommand = new Command(OnAcceptedRestrictionClicked);

            SaveCommand = new Command(OnSaveClicked);
            ReportDateSelectedCommand = new Command(OnReportDateChanged);
            A1CaptureCommand = new Command(OnA1CaptureClicked);
            A3CaptureCommand = new Command(OnA3CaptureClicked);

            // These commands take no parameter and flip flags on QualityCheck directly.
            MunichCommand = new Command(OnMunichClicked);
            SalzgitterCommand = new Command(OnSalzgitterClicked);
            KrakowCommand = new Command(OnKrakowClicked);
            SteyrCommand = new Command(OnSteyrClicked);
            OtherFactoryCommand = new Command(OnOtherFactoryClicked);

            AddInputCommand = new Command(OnAddInputClicked);
            DeleteInputCommand = new Command<AdditionalInput>(OnDeleteInputClicked);
            ResubmissionCommand = new Command(OnResubmissionEntered);
            AgreedCommand = new Command(OnAgreedClicked);

            AddMetricCommand = new Command<Feature>(OnAddMetricClicked);
            DeleteMetricCommand = new Command<Metric>(OnDeleteMetricClicked);

            DownloadPdfCommand = new Command(OnDownloadPdfClicked);
            SharePdfCommand = new Command(OnSharePdfClicked);
        }

        #region Lifecycle
        public override void NavigatedTo(object parameter = null)
        {
            base.NavigatedTo(parameter);

            // A non-null parameter is a stored check from the home list; null means a new check is
            // being started.
            if (parameter != null)
            {
                QualityCheck = (QualityCheck)parameter;

                if (!string.IsNullOrEmpty(QualityCheck.FeatureListJson))
                {
                    // The lists are stored on the record as JSON strings, so they are rebuilt into
                    // objects here and serialized back in SaveToDatabase.
                    QualityCheck.FeatureList = JsonConvert.DeserializeObject<List<Feature>>(QualityCheck.FeatureListJson);
                }

                if (!string.IsNullOrEmpty(QualityCheck.A2PartNumberListJson))
                {
                    QualityCheck.A2PartNumberList = JsonConvert.DeserializeObject<ObservableCollection<AdditionalInput>>(QualityCheck.A2PartNumberListJson);
                }

                // The stored answers are shown again, so going back saves them unchanged.
                IsDefectFoundNo = QualityCheck.DefectFound == Response.No.ToString();
                IsDefectFoundYes = QualityCheck.DefectFound == Response.Yes.ToString();
                IsSampleAcceptedNo = QualityCheck.SampleAccepted == Response.No.ToString();
                IsSampleAcceptedYes = QualityCheck.SampleAccepted == Response.Yes.ToString();
                IsSampleAcceptedRestriction = QualityCheck.SampleAccepted == Response.WithRestrictions.ToString();
                // ReportDate was written with App.DateFormat by OnReportDateChanged, so the same
                // format reads it back; a string in any other format makes ParseExact throw.
                TargetDate = DateTime.ParseExact(QualityCheck.ReportDate, App.DateFormat, null);
            }
            else
            {
                // If the template yields a null FeatureList, the ObservableCollection constructor
                // in Initialize throws and the exception is only written to the console.
                var json = JsonDataHelper.GetJsonData("QualityCheck.json");
                QualityCheck = JsonConvert.DeserializeObject<QualityCheck>(json);
            }

            Initialize();
        }

        /// <summary>
        /// Returning true consumes the hardware back press; OnBackTapped saves first and then pops
        /// the page itself.
        /// </summary>
        public override bool OnBackPressed()
        {
            OnBackTapped();

            return true;
        }

        protected override async void OnBackTapped()
        {
            // Maps the booleans back to response strings, with null when nothing in the group is
            // selected. Example: IsDefectFoundNo false and IsDefectFoundYes true gives "Yes".
            QualityCheck.DefectFound = IsDefectFoundNo ? Response.No.ToString() : IsDefectFoundYes ? Response.Yes.ToString() : null;

            QualityCheck.SampleAccepted = IsSampleAcceptedNo ? Response.No.ToString() :
                IsSampleAcceptedYes ? Response.Yes.ToString() : IsSampleAcceptedRestriction ? Response.WithRestrictions.ToString() : null;

            // Awaited before popping so the home page's refreshed list reads the saved record.
            await SaveToDatabase();

            await App.NavigationManager.PopAsync(refresh: true);
        }
        #endregion

        #region Initializer
        void Initialize()
        {
            try
            {
                // The Feature objects are shared with QualityCheck.FeatureList, so metric changes
                // made through the page reach the record and its JSON on the next save.
                FeatureList = new ObservableCollection<Feature>(QualityCheck.FeatureList);

                // Writes TargetDate into ReportDate: today for a new report, the stored date for an
                // opened one.
                OnReportDateChanged();
                // OnReportDateChanged runs before LoadImages, so the date is stored even if
                // decoding a photo throws.
                LoadImages();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Reached after a caught exception too, ending the busy state set in the constructor.
            IsBusy = false;
        }

        async Task SaveToDatabase()
        {
            // A check with an empty SLT container number is not written at all, though
            // OnBackTapped still pops the page afterwards.
            if(!string.IsNullOrEmpty(QualityCheck.SltContainerNumber))
            {
                IsBusy = true;

                // Both lists are re-serialized on every save so in-place edits to metrics and part
                // numbers reach the JSON fields.
                QualityCheck.FeatureListJson = JsonConvert.SerializeObject(QualityCheck.FeatureList);
                QualityCheck.A2PartNumberListJson = JsonConvert.SerializeObject(QualityCheck.A2PartNumberList);

                await App.Database.SaveQualityCheckAsync(QualityCheck);

                IsBusy = false;
            }           
        }

        void LoadImages()
        {
            // Photos are kept on the record as Base64 text. The decoded bytes are captured by the
            // stream factory, which makes a fresh MemoryStream each time the image is loaded.
            if (QualityCheck.IsA1Captured)
            {
                byte[] photoData = Convert.FromBase64String(QualityCheck.A1ImageBase64String);

                A1ImageSource = ImageSource.FromStream(() => new MemoryStream(photoData));
            }

            if (QualityCheck.IsA3Captured)
            {
                byte[] photoData = Convert.FromBase64String(QualityCheck.A3ImageBase64String);

                A3ImageSource = ImageSource.FromStream(() => new MemoryStream(photoData));
            }
        }
        #endregion

        #region Command Events

        void OnReportDateChanged()
        {
            // Copies TargetDate into the record as text in App.DateFormat; the record's ReportDate
            // is what gets saved and what NavigatedTo parses back.
            QualityCheck.ReportDate = TargetDate.ToString(App.DateFormat);
        }

        void OnAddInputClicked()
        {
            // A check may have no part-number list yet, so the list is created on the first add.
            if (QualityCheck.A2PartNumberList == null)
            {
                QualityCheck.A2PartNumberList = new ObservableCollection<AdditionalInput>();
            }

            QualityCheck.A2PartNumberList.Add(new AdditionalInput());
        }

        void OnDeleteInputClicked(AdditionalInput input)
        {
            QualityCheck.A2PartNumberList.Remove(input);
        }


        #region Metric
        /// <summary>
        /// The four metric states are exclusive: each handler clears the other three and toggles
        /// its own, so a second tap on the same state leaves the metric unanswered. Example: IsOk
        /// true, then a tap on Not OK gives IsOk false and IsNotOk true.
        /// </summary>
        void OnOkClicked(Metric metric)
        {
            metric.IsNotOk = false;
            metric.IsNotAccessible = false;
            metric.IsNotRel = false;
            metric.IsOk = !metric.IsOk;
        }

        void OnNotOkClicked(Metric metric)
        {
            metric.IsOk = false;
            metric.IsNotAccessible = false;
            metric.IsNotRel = false;
            metric.IsNotOk = !metric.IsNotOk;
        }

        void OnNotAccessibleClicked(Metric metric)
        {
            metric.IsOk = false;
            metric.IsNotOk = false;
            metric.IsNotRel = false;
            metric.IsNotAccessible = !metric.IsNotAccessible;
        }
        void OnNotRelClicked(Metric metric)
        {
            metric.IsOk = false;
            metric.IsNotOk = false;
            metric.IsNotAccessible = false;
            metric.IsNotRel = !metric.IsNotRel;
        }
        #endregion

        void OnDefectNoClicked()
        {
            IsDefectFoundYes = false;
            IsDefectFoundNo = !IsDefectFoundNo;
        }

        void OnDefectYesClicked()
        {
            IsDefectFoundNo = false;
            IsDefectFoundYes = !IsDefectFoundYes;
        }

        /// <summary>
        /// Same pattern with three options: with No set, tapping Yes gives Yes alone, and tapping
        /// Yes again leaves none selected.
        /// </summary>
        void OnAcceptedYesClicked()
        {
            IsSampleAcceptedNo = false;
            IsSampleAcceptedRestriction = false;
            IsSampleAcceptedYes = !IsSampleAcceptedYes;
        }

        void OnAcceptedNoClicked()
        {
            IsSampleAcceptedYes = false;
            IsSampleAcceptedRestriction = false;
            IsSampleAcceptedNo = !IsSampleAcceptedNo;
        }

        void OnAcceptedRestrictionClicked()
        {
            IsSampleAcceptedNo = false;
            IsSampleAcceptedYes = false;
            IsSampleAcceptedRestriction = !IsSampleAcceptedRestriction;
        }

        /// <summary>
        /// The alert is awaited first; OnBackTapped then writes the answers back, saves and pops
        /// the page.
        /// </summary>
        async void OnSaveClicked()
        {
            await DisplayAlert("", "Successfully saved", "Ok");

            OnBackTapped();
        }

        void OnMunichClicked()
        {
            // Each named factory is an independent flag, so several can be set at once.
            QualityCheck.IsMunich = !QualityCheck.IsMunich;
        }

        void OnSalzgitterClicked()
        {
            QualityCheck.IsSalzgitter = !QualityCheck.IsSalzgitter;
        }

        void OnKrakowClicked()
        {
            QualityCheck.IsKrakow = !QualityCheck.IsKrakow;
        }

        void OnSteyrClicked()
        {
            QualityCheck.IsSteyr = !QualityCheck.IsSteyr;
        }

        void OnOtherFactoryClicked()
        {
            // Unlike the toggles above, this flag follows the text: it is true only while
            // OtherFactory holds non-blank text, whatever its previous value.
            QualityCheck.IsOtherFactory = !string.IsNullOrWhiteSpace(QualityCheck.OtherFactory);
        }

        void OnResubmissionEntered()
        {
            // Marks resubmission as filled when either ResubmissionOn or ResubmissionWith holds
            // non-blank text.
            QualityCheck.IsResubmissionFilled = !string.IsNullOrWhiteSpace(QualityCheck.ResubmissionOn)
                || !string.IsNullOrWhiteSpace(QualityCheck.ResubmissionWith);
        }

        void OnAgreedClicked()
        {
            QualityCheck.IsResubmissionAgreed = !QualityCheck.IsResubmissionAgreed;
        }

        void OnA1CaptureClicked()
        {
            HandleImageCapture(ImageCapture.A1);
        }

        void OnA3CaptureClicked()
        {
            HandleImageCapture(ImageCapture.A3);
        }

        async void HandleImageCapture(ImageCapture imageCapture)
        {
            try
            {
                byte[] bytes = null;

                // A true answer (the first button) takes a photo with the camera; false (the
                // second button) picks one from the gallery.
                var result = await DisplayAlert("Select Image Source", "", "Open Camera", "Open Gallery");

                IsBusy = true;

                if (result)
                {
                    bytes = await App.MediaService.TakePhotoAsync();
                }
                else
                {
                    bytes = await App.MediaService.PickPhotoAsync();
                }

                // Busy is cleared before the result is handled; the catch block clears it as well
                // when the media service throws.
                IsBusy = false;

                switch (imageCapture)
                {
                    case ImageCapture.A1:
                        {
                            // The factory makes a new stream on every call, so the image can be
                            // read again; a cancelled pick keeps the earlier photo.
                            if (bytes != null)
                            {
                                // The captured flag makes LoadImages decode the Base64 string when
                                // this check is opened again.
                                QualityCheck.IsA1Captured = true;
                                QualityCheck.A1ImageBase64String = Convert.ToBase64String(bytes);

                                A1ImageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
                            }
                        }
                        break;

                    case ImageCapture.A3:
                        {
                            if (bytes != null)
                            {
                                QualityCheck.IsA3Captured = true;
                                QualityCheck.A3ImageBase64String = Convert.ToBase64String(bytes);

                                // Mirrors the A1 branch for the second photo slot.
                                A3ImageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
                            }
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        void OnAddMetricClicked(Feature feature)
        {
            // The feature's list is created when it is null, and metrics added here are flagged as
            // custom.
            if (feature.MetricList == null)
            {
                feature.MetricList = new ObservableCollection<Metric>();
            }

            feature.MetricList.Add(new Metric { IsCustomMetric = true });
        }

        async void OnDeleteMetricClicked(Metric metric)
        {
            if (await DisplayAlert("", "Are you sure you want to delete?", "Yes", "No"))
            {
                // The owning feature is found by searching each feature's MetricList for the
                // metric; if none holds it, nothing is removed.
                var feature = FeatureList?.FirstOrDefault(x => x.MetricList != null && x.MetricList.Contains(metric));
                feature?.MetricList?.Remove(metric);
            }
        }

        async void OnDownloadPdfClicked()
        {
            //in our convention each qualitity check entry is identified via its SLT container number so 
            //if it is null or empty no need to generate pdf since SLT Container no is to identify it
            if (!string.IsNullOrWhiteSpace(QualityCheck.SltContainerNumber))
            {
                // Saves before building the PDF, which also refreshes the record's JSON list
                // fields.
                await SaveToDatabase();

                // The name joins report type and container number. Example: report type Serie and
                // number 123 give RackLog_Abnahme_Protokoll_Serie_123, with .pdf appended for the
                // file.
                var pdfName = $"RackLog_Abnahme_Protokoll_{QualityCheck.ReportType}_{QualityCheck.SltContainerNumber}";
                // Only the quality-check argument and the current user are supplied; the steel and
                // protocol arguments are passed as null.
                var pdfBytes = PdfHelper.GeneratePdf(steel: null, protocol: null, user: App.CurrentUser, pdfName: pdfName, qualityCheck: QualityCheck);

                // A null or empty byte array counts as failure and is reported in an alert; the
                // alert's result is not used.
                if (pdfBytes != null && pdfBytes.Length > 0)
                {
                    var fileService = DependencyService.Get<IFileService>();
                    var finalPdfName = $"{pdfName}.pdf";
                    fileService.SaveAndOpenFile(pdfBytes, finalPdfName);
                }
                else
                {
                    await DisplayAlert("", "Permissions denied. Failed to generate pdf", "Retry");
                }
            }
            else
            {
                await DisplayAlert("", "Please enter SLT number", "Ok");
            }
        }

        async void OnSharePdfClicked()
        {
            //in our convention each qualitity check entry is identified via its SLT container number so 
            //if it is null or empty no need to generate pdf since SLT Container no is to identify it
            if (!string.IsNullOrWhiteSpace(QualityCheck.SltContainerNumber))
            {
                await SaveToDatabase();

                // Busy here covers only PDF generation; the save before it sets and clears its own
                // busy state.
                IsBusy = true;

                var pdfName = $"RackLog_Abnahme_Protokoll_{QualityCheck.ReportType}_{QualityCheck.SltContainerNumber}";
                var pdfBytes = PdfHelper.GeneratePdf(steel: null, protocol: null, user: App.CurrentUser, pdfName: pdfName, qualityCheck: QualityCheck);

                IsBusy = false;

                if (pdfBytes != null && pdfBytes.Length > 0)
                {
                    var finalPdfName = $"{pdfName}.pdf";

                    // The file is written to the app cache directory, replacing any earlier file
                    // of the same name, because ShareFile takes a path rather than bytes.
                    var path = Path.Combine(FileSystem.CacheDirectory, finalPdfName);
                    File.WriteAllBytes(path, pdfBytes);

                    await Share.RequestAsync(new ShareFileRequest
                    {
                        Title = pdfName,
                        File = new ShareFile(path)
                    });
                }
                else
                {
                    await DisplayAlert("", "Permissions denied. Failed to generate pdf", "Retry");
                }
            }
            else
            {
                await DisplayAlert("", "Please enter SLT number", "Ok");
            }
        }

        #endregion
    }
}
