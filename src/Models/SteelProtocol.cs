using System.Collections.ObjectModel;
using SQLite;

namespace RackLog.Models
{
    /// <summary>
    /// One inspection protocol, serialized as part of SteelDetail.SteelProtocolsJson rather than
    /// stored as its own row.
    /// </summary>
    public class SteelProtocol : BaseModel
    {
        string _title;
        /// <summary>
        /// The default status is the Prototype enum name, kept as a string.
        /// </summary>
        string _status = ProtocolStatus.Prototype.ToString();
        /// <summary>
        /// This default picks the PDF layout in which protocol points and pictures are kept
        /// separate.
        /// </summary>
        string _pdfPictureType = "Protokollpunkt / Bild getrennt";

        /// <summary>
        /// Represents the protocol unique identifier
        /// </summary>
        public string Id { get; private set; }
        public SteelProtocol()
        {
            // Deserializing can replace this Id only if the private setter is writable by the
            // deserializer. Otherwise each load produces a new Id.
            Id = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Represents the title
        /// </summary>
        public string Title
        {
            get { return _title; }
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Represents the target date
        /// </summary>
        string _targetDate;
        public string TargetDate
        {
            get { return _targetDate; }
            set => SetProperty(ref _targetDate, value);
        }

        /// <summary>
        /// Represents the status of the protocol
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);

                // Any status other than the literal "Other" clears OtherStatus, so the free text
                // survives only while the status stays "Other".
                if (Status != "Other")
                    OtherStatus = string.Empty;
            }
        }

        /// <summary>
        /// Represents the other status name
        /// </summary>
        string _otherStatus;
        public string OtherStatus
        {
            get { return _otherStatus; }
            set => SetProperty(ref _otherStatus, value);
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
        /// Represents the container builder
        /// </summary>
        string _containerBuilder;
        public string ContainerBuilder
        {
            get { return _containerBuilder; }
            set => SetProperty(ref _containerBuilder, value);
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
        /// Represents the comments
        /// </summary>
        string _comments;
        public string Comments
        {
            get { return _comments; }
            set => SetProperty(ref _comments, value);
        }

        /// <summary>
        /// Represents the result comments
        /// </summary>
        string _resultComments;
        public string ResultComments
        {
            get { return _resultComments; }
            set => SetProperty(ref _resultComments, value);
        }

        /// <summary>
        /// Represents the proceed comments
        /// </summary>
        string _proceedComments;
        public string ProceedComments
        {
            get { return _proceedComments; }
            set => SetProperty(ref _proceedComments, value);
        }

        /// <summary>
        /// Represents whether container removed Yes/not
        /// </summary>
        bool _isContainerRemovedYes;
        /// <summary>
        /// The yes and no answers are separate bools with no mutual exclusion in the model.
        /// </summary>
        public bool IsContainerRemovedYes
        {
            get { return _isContainerRemovedYes; }
            set => SetProperty(ref _isContainerRemovedYes, value);
        }

        /// <summary>
        /// Represents whether container removed No/not
        /// </summary>
        bool _isContainerRemovedNo;
        public bool IsContainerRemovedNo
        {
            get { return _isContainerRemovedNo; }
            set => SetProperty(ref _isContainerRemovedNo, value);
        }

        /// <summary>
        /// Represents the note comments
        /// </summary>
        string _noteComments;
        public string NoteComments
        {
            get { return _noteComments; }
            set => SetProperty(ref _noteComments, value);
        }

        /// <summary>
        /// Represents the pdf picture type
        /// </summary>
        public string PdfPictureType
        {
            get { return _pdfPictureType; }
            set => SetProperty(ref _pdfPictureType, value);
        }

        /// <summary>
        /// Represents whether the front side picture is captured
        /// </summary>
        bool _isFrontCaptured;
        public bool IsFrontCaptured
        {
            get { return _isFrontCaptured; }
            set => SetProperty(ref _isFrontCaptured, value);
        }

        /// <summary>
        /// Represents whether the right side picture is captured
        /// </summary>
        bool _isRightCaptured;
        public bool IsRightCaptured
        {
            get { return _isRightCaptured; }
            set => SetProperty(ref _isRightCaptured, value);
        }

        /// <summary>
        /// Represents whether the left side picture is captured
        /// </summary>
        bool _isLeftCaptured;
        public bool IsLeftCaptured
        {
            get { return _isLeftCaptured; }
            set => SetProperty(ref _isLeftCaptured, value);
        }

        /// <summary>
        /// Represents whether the behind side picture is captured
        /// </summary>
        bool _isBehindCaptured;
        public bool IsBehindCaptured
        {
            get { return _isBehindCaptured; }
            set => SetProperty(ref _isBehindCaptured, value);
        }

        /// <summary>
        /// Represents whether the LSO side picture is captured
        /// </summary>
        bool _isLsoCaptured;
        public bool IsLsoCaptured
        {
            get { return _isLsoCaptured; }
            set => SetProperty(ref _isLsoCaptured, value);
        }

        /// <summary>
        /// Represents whether the participants picture is captured
        /// </summary>
        bool _isParticipantsCaptured;
        public bool IsParticipantsCaptured
        {
            get { return _isParticipantsCaptured; }
            set => SetProperty(ref _isParticipantsCaptured, value);
        }

        /// <summary>
        /// Represents the front picture content in base64 string
        /// </summary>
        public string FrontImageBase64String { get; set; }

        /// <summary>
        /// Represents the right picture content in base64 string
        /// </summary>
        public string RightImageBase64String { get; set; }

        /// <summary>
        /// Represents the left picture content in base64 string
        /// </summary>
        public string LeftImageBase64String { get; set; }

        /// <summary>
        /// Represents the behind picture content in base64 string
        /// </summary>
        public string BehindImageBase64String { get; set; }

        /// <summary>
        /// Represents the LSO picture content in base64 string
        /// </summary>
        public string LsoImageBase64String { get; set; }

        /// <summary>
        /// Represents the participants picture content in base64 string
        /// </summary>
        public string ParticipantsImageBase64String { get; set; }

        /// <summary>
        /// Represents the protocol logs list
        /// </summary>
        ObservableCollection<SteelLog> _protocolLogs;
        public ObservableCollection<SteelLog> ProtocolLogs
        {
            get { return _protocolLogs; }
            set => SetProperty(ref _protocolLogs, value);
        }

        /// <summary>
        /// Represents the accepted components
        /// </summary>
        ObservableCollection<AdditionalInput> _acceptedComponents;
        public ObservableCollection<AdditionalInput> AcceptedComponents
        {
            get { return _acceptedComponents; }
            set => SetProperty(ref _acceptedComponents, value);
        }

        /// <summary>
        /// Represents the quality check
        /// </summary>
        QualityCheck _qualityCheck;
        /// <summary>
        /// A full quality check is embedded here, so it is serialized inside the protocol JSON,
        /// separate from the QualityCheck table row.
        /// </summary>
        public QualityCheck QualityCheck
        {
            get { return _qualityCheck; }
            set => SetProperty(ref _qualityCheck, value);
        }

        /// <summary>
        /// Represents the pdf name
        /// </summary>
        public string PdfName { get; set; }
    }
}
