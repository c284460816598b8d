using System.Collections.ObjectModel;

namespace RackLog.Models
{
    /// <summary>
    /// One numbered point in a protocol log. It persists only inside the protocol JSON.
    /// </summary>
    public class SteelLog : BaseModel
    {
        /// <summary>
        /// Represents the title
        /// </summary>
        string _title;
        public string Title
        {
            get { return _title; }
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Represents the heading
        /// </summary>
        string _heading;
        public string Heading
        {
            get { return _heading; }
            set
            {
                SetProperty(ref _heading, value);
                DisplayHeading = $"{ Prefix }. { Heading }";
            }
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
        /// Initialize whether is other/not
        /// </summary>
        bool _isOther;
        public bool IsOther
        {
            get { return _isOther; }
            set => SetProperty(ref _isOther, value);
        }

        /// <summary>
        /// Represents the responsible person
        /// </summary>
        string _responsibleType = "Ersteller";
        /// <summary>
        /// New logs default to the responsible type "Ersteller".
        /// </summary>
        public string ResponsibleType
        {
            get { return _responsibleType; }
            set => SetProperty(ref _responsibleType, value);
        }

        /// <summary>
        /// Represents the responsible person
        /// </summary>
        string _responsible;
        public string Responsible
        {
            get { return _responsible; }
            set => SetProperty(ref _responsible, value);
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
        /// Represents the prefix of steel log
        /// </summary>
        string _prefix;
        public string Prefix
        {
            get { return _prefix; }
            set
            {
                SetProperty(ref _prefix, value);
                // DisplayHeading is rebuilt when Prefix or Heading is set. For example, prefix "2"
                // with heading "Rahmen" gives "2. Rahmen".
                DisplayHeading = $"{ Prefix }. { Heading }";
            }
        }

        /// <summary>
        /// Represents the comments list to upload images
        /// </summary>
        ObservableCollection<Comment> _commentList;
        public ObservableCollection<Comment> CommentsList
        {
            get { return _commentList; }
            set => SetProperty(ref _commentList, value);
        }

        string _displayHeading;
        public string DisplayHeading
        {
            get { return _displayHeading; }
            set => SetProperty(ref _displayHeading, value);
        }
    }
}
