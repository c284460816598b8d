using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;

namespace RackLog.Models
{
    /// <summary>
    /// Represents the quality check details
    /// </summary>
    public class QualityCheck : BaseModel
    {
        /// <summary>
        /// New checks start with the report type set to the Prototyp enum name, held as a string
        /// because the column is text.
        /// </summary>
        string _reportType = ReportTypeEnum.Prototyp.ToString();

        /// <summary>
        /// The quality check id
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Represents the name of the file to be displayed
        /// </summary>
        [Ignore]
        public string DisplayCheckName => $"Abnahme Protokoll_{ReportType}_{SltContainerNumber}";

        /// <summary>
        /// Represents the list of features
        /// </summary>
        [Ignore]
        public List<Feature> FeatureList { get; set; }

        /// <summary>
        /// Represents the feature list in json format
        /// </summary>
        public string FeatureListJson { get; set; }

        /// <summary>
        /// Represents the defect found
        /// </summary>
        public string DefectFound { get; set; }

        /// <summary>
        /// Represents the sample accepted
        /// </summary>
        public string SampleAccepted { get; set; }

        /// <summary>
        /// Represents the SLT /Container number
        /// </summary>
        string _sltContainerNumber;
        /// <summary>
        /// This value appears in DisplayCheckName, but DisplayCheckName raises no change
        /// notification of its own.
        /// </summary>
        public string SltContainerNumber
        {
            get { return _sltContainerNumber; }
            set => SetProperty(ref _sltContainerNumber, value);
        }

        /// <summary>
        /// Represents the report type
        /// </summary>
        public string ReportType
        {
            get { return _reportType; }
            set => SetProperty(ref _reportType, value);
        }

        /// <summary>
        /// Represents the rebuilt by factory
        /// </summary>
        string _rebuiltBy;
        public string RebuiltBy
        {
            get { return _rebuiltBy; }
            set => SetProperty(ref _rebuiltBy, value);
        }

        /// <summary>
        /// Represents the place
        /// </summary>
        string _place;
        public string Place
        {
            get { return _place; }
            set => SetProperty(ref _place, value);
        }

        /// <summary>
        /// Represents the contact person
        /// </summary>
        string _contactPerson;
        public string ContactPerson
        {
            get { return _contactPerson; }
            set => SetProperty(ref _contactPerson, value);
        }

        /// <summary>
        /// Represents the report date
        /// </summary>
        string _reportDate;
        public string ReportDate
        {
            get { return _reportDate; }
            set => SetProperty(ref _reportDate, value);
        }

        /// <summary>
        /// Represents the resubmission agreement
        /// </summary>
        bool _isResubmissionAgreed;
        public bool IsResubmissionAgreed
        {
            get { return _isResubmissionAgreed; }
            set => SetProperty(ref _isResubmissionAgreed, value);
        }

        /// <summary>
        /// Represents the resubmission filled
        /// </summary>
        bool _isResubmissionFilled;
        public bool IsResubmissionFilled
        {
            get { return _isResubmissionFilled; }
            set => SetProperty(ref _isResubmissionFilled, value);
        }

        /// <summary>
        /// Represents the resubmission on
        /// </summary>
        string _resubmissionOn;
        public string ResubmissionOn
        {
            get { return _resubmissionOn; }
            set => SetProperty(ref _resubmissionOn, value);
        }

        /// <summary>
        /// Represents the resubmission with
        /// </summary>
        string _resubmissionWith;
        public string ResubmissionWith
        {
            get { return _resubmissionWith; }
            set => SetProperty(ref _resubmissionWith, value);
        }

        /// <summary>
        /// Represents whether A1 elements captured/not
        /// </summary>
        bool _isA1Captured;
        public bool IsA1Captured
        {
            get { return _isA1Captured; }
            set => SetProperty(ref _isA1Captured, value);
        }

        /// <summary>
        /// Represents A1 image bytes in string
        /// </summary>
        public string A1ImageBase64String { get; set; }

        /// <summary>
        /// Represents the A2 part list
        /// </summary>
        ObservableCollection<AdditionalInput> _a2PartNumberList;
        /// <summary>
        /// The collection is not stored in the table. It persists only through
        /// A2PartNumberListJson, which the caller has to keep in step with it.
        /// </summary>
        [Ignore]
        public ObservableCollection<AdditionalInput> A2PartNumberList
        {
            get { return _a2PartNumberList; }
            set => SetProperty(ref _a2PartNumberList, value);
        }

        /// <summary>
        /// Represents A2 part list in json format
        /// </summary>
        public string A2PartNumberListJson { get; set; }

        /// <summary>
        /// Represents whether A3 elements captured/not
        /// </summary>
        bool _isA3Captured;
        public bool IsA3Captured
        {
            get { return _isA3Captured; }
            set => SetProperty(ref _isA3Captured, value);
        }

        /// <summary>
        /// Represents A3 image bytes in string
        /// </summary>
        public string A3ImageBase64String { get; set; }

        /// <summary>
        /// Represents A4 comments
        /// </summary>
        string _a4Comments;
        public string A4Comments
        {
            get { return _a4Comments; }
            set => SetProperty(ref _a4Comments, value);
        }

        /// <summary>
        /// Represents Munich factory
        /// </summary>
        bool _isMunich;
        /// <summary>
        /// The factory options are independent bools, so the model itself does not stop several
        /// being true at once.
        /// </summary>
        public bool IsMunich
        {
            get { return _isMunich; }
            set => SetProperty(ref _isMunich, value);
        }

        /// <summary>
        /// Represents Salzgitter factory
        /// </summary>
        bool _isSalzgitter;
        public bool IsSalzgitter
        {
            get { return _isSalzgitter; }
            set => SetProperty(ref _isSalzgitter, value);
        }

        /// <summary>
        /// Represents Krakow factory
        /// </summary>
        bool _isKrakow;
        public bool IsKrakow
        {
            get { return _isKrakow; }
            set => SetProperty(ref _isKrakow, value);
        }

        /// <summary>
        /// Represents Steyr factory
        /// </summary>
        bool _isSteyr;
        public bool IsSteyr
        {
            get { return _isSteyr; }
            set => SetProperty(ref _isSteyr, value);
        }

        /// <summary>
        /// Represents other factory
        /// </summary>
        bool _isOtherFactory;
        public bool IsOtherFactory
        {
            get { return _isOtherFactory; }
            set => SetProperty(ref _isOtherFactory, value);
        }

        /// <summary>
        /// Represents other factory name
        /// </summary>
        string _otherFactory;
        /// <summary>
        /// Free-text factory name, meant to go with IsOtherFactory.
        /// </summary>
        public string OtherFactory
        {
            get { return _otherFactory; }
            set => SetProperty(ref _otherFactory, value);
        }

        /// <summary>
        /// Represents comments
        /// </summary>
        string _comments;
        public string Comments
        {
            get { return _comments; }
            set => SetProperty(ref _comments, value);
        }
    }
}
