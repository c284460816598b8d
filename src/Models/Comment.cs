using System;

namespace RackLog.Models
{
    /// <summary>
    /// A comment with an optional photo. The private setter means the GUID Id is only restored from
    /// JSON if the deserializer can write private setters.
    /// </summary>
    public class Comment : BaseModel
    {
        public string Id { get; private set; }
        public Comment()
        {
            // A new GUID on every construction gives each comment a distinct Id even when its text
            // is identical.
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Represents the comments in detail
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Represents the image bytes in string
        /// </summary>
        public string ImageBase64String { get; set; }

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
                // DisplayComments is refreshed only when Prefix is set, so Comments should be set
                // first. Comments raises no notification itself.
                DisplayComments = $"{ Prefix } { Comments }";
            }
        }

        /// <summary>
        /// Respersents the comments
        /// </summary>
        string _displayComments;
        public string DisplayComments
        {
            get { return _displayComments; }
            set => SetProperty(ref _displayComments, value);
        }

        /// <summary>
        /// Represents whether is captured / not
        /// </summary>
        bool _isCaptured;
        public bool IsCaptured
        {
            get { return _isCaptured; }
            set => SetProperty(ref _isCaptured, value);
        }
    }
}
