namespace RackLog.Models
{
    /// <summary>
    /// One row of free-form input, with a label and value pair plus a note. It lives inside JSON
    /// strings or ObservableCollections rather than in its own table.
    /// </summary>
    public class AdditionalInput : BaseModel
    {
        /// <summary>
        /// Initialize the left hand side of text
        /// </summary>
        string _leftText;
        public string LeftText
        {
            get { return _leftText; }
            set => SetProperty(ref _leftText, value);
        }

        /// <summary>
        /// Initialize the right hand side of text
        /// </summary>
        string _rightText;
        public string RightText
        {
            get { return _rightText; }
            set => SetProperty(ref _rightText, value);
        }
	
        ///<summary>
        /// Initialize the comments
        /// </summary>
        string _comments;
        public string Comments
        {
            get { return _comments; }
            set => SetProperty(ref _comments, value);
        }
    }
}
