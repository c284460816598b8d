using SQLite;

namespace RackLog.Models
{
    /// <summary>
    /// Represents the user details
    /// </summary>
    public class User : BaseModel
    {
        /// <summary>
        /// Represents the user unique identifier
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Represents the device unique id
        /// </summary>
        string _deviceId;
        /// <summary>
        /// Local user profile. The photo is stored inline as a base64 string in the same row.
        /// </summary>
        public string DeviceId
        {
            get { return _deviceId; }
            set => SetProperty(ref _deviceId, value);
        }

        /// <summary>
        /// Represents the device license unique id
        /// </summary>
        string _licenseId;
        public string LicenseId
        {
            get { return _licenseId; }
            set => SetProperty(ref _licenseId, value);
        }

        /// <summary>
        /// Represents the person name
        /// </summary>
        string _name;
        public string Name
        {
            get { return _name; }
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Represents the phone number
        /// </summary>
        string _phone;
        public string Phone
        {
            get { return _phone; }
            set => SetProperty(ref _phone, value);
        }

        /// <summary>
        /// Represents the e-mail id
        /// </summary>
        string _email;
        public string Email
        {
            get { return _email; }
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// Represents the department number
        /// </summary>
        string _deptNo;
        public string DepartmentNo
        {
            get { return _deptNo; }
            set => SetProperty(ref _deptNo, value);
        }

        /// <summary>
        /// Represents captured / not
        /// </summary>
        bool _isCaptured;
        /// <summary>
        /// This flag only marks that a photo was taken. ImageBase64String holds the image itself
        /// and is not cleared when the flag changes.
        /// </summary>
        public bool IsCaptured
        {
            get { return _isCaptured; }
            set => SetProperty(ref _isCaptured, value);
        }

        /// <summary>
        /// Represents the image in base64 string
        /// </summary>
        public string ImageBase64String { get; set; }
    }
}
