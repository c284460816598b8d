namespace RackLog.Models
{
    /// <summary>
    /// A single extra phone number, stored only inside SteelDetail.AdditionalTelephonesJson.
    /// </summary>
    public class AdditionalPhone
    {
        /// <summary>
        /// Represents the phone details
        /// </summary>
        public string Phone { get; set; }
    }
}
