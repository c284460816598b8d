using System.Collections.ObjectModel;

namespace RackLog.Models
{
    /// <summary>
    /// One inspection feature with its metric results. It persists only as part of
    /// QualityCheck.FeatureListJson.
    /// </summary>
    public class Feature : BaseModel
    {
        /// <summary>
        /// Represents the feature name
        /// </summary>
        public string FeatureName { get; set; }

        /// <summary>
        /// Represents the metric list
        /// </summary>
        public ObservableCollection<Metric> MetricList { get; set; }
    }
}
