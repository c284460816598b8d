namespace RackLog.Models
{
    /// <summary>
    /// One checklist result. The four outcome flags are separate bools, so making them mutually
    /// exclusive is left to the UI or the caller.
    /// </summary>
    public class Metric : BaseModel
    {
        /// <summary>
        /// Represents the metric name
        /// </summary>
        public string MetricName { get; set; }

        /// <summary>
        /// Represents the custom metric name
        /// </summary>
        string _customMetricName;
        /// <summary>
        /// Used together with IsCustomMetric for metrics that users add themselves rather than the
        /// predefined MetricName.
        /// </summary>
        public string CustomMetricName
        {
            get { return _customMetricName; }
            set => SetProperty(ref _customMetricName, value);
        }

        /// <summary>
        /// Represents whether added custom metric/not
        /// </summary>
        bool _isCustomMetric;
        public bool IsCustomMetric
        {
            get { return _isCustomMetric; }
            set => SetProperty(ref _isCustomMetric, value);
        }

        /// <summary>
        /// Represents whether Ok/not
        /// </summary>
        bool _isOk;
        public bool IsOk
        {
            get { return _isOk; }
            set => SetProperty(ref _isOk, value);
        }

        /// <summary>
        /// Represents whether Not Ok/not
        /// </summary>
        bool _isNotOk;
        public bool IsNotOk
        {
            get { return _isNotOk; }
            set => SetProperty(ref _isNotOk, value);
        }

        /// <summary>
        /// Represents whether Not Accessible/not
        /// </summary>
        bool _isNotAccessible;
        public bool IsNotAccessible
        {
            get { return _isNotAccessible; }
            set => SetProperty(ref _isNotAccessible, value);
        }

        /// <summary>
        /// Represents whether Not Rel/not
        /// </summary>
        bool _isNotRel;
        public bool IsNotRel
        {
            get { return _isNotRel; }
            set => SetProperty(ref _isNotRel, value);
        }

        /// <summary>
        /// Represents whether Comments/not
        /// </summary>
        string _comments;
        public string Comments
        {
            get { return _comments; }
            set => SetProperty(ref _comments, value);
        }
    }
}
