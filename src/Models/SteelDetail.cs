using System.Collections.Generic;
using SQLite;

namespace RackLog.Models
{
    /// <summary>
    /// Represents the steel details
    /// </summary>
    public class SteelDetail : BaseModel
    {
        /// <summary>
        /// Represents the steel detail unique identifier
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Represents the company process
        /// </summary>
        string _company;
        /// <summary>
        /// Model for one container or rack record. Scalar fields are table columns, while list data
        /// is stored as JSON text columns.
        /// </summary>
        public string Company
        {
            get { return _company; }
            set => SetProperty(ref _company, value);
        }

        /// <summary>
        /// Represents the building unit/hall/site /production location
        /// </summary>
        string _location;
        public string Location
        {
            get { return _location; }
            set => SetProperty(ref _location, value);
        }

        /// <summary>
        /// Represents the contact person of building unit/hall/site/production location
        /// </summary>
        string _contactPerson;
        public string ContactPerson
        {
            get { return _contactPerson; }
            set => SetProperty(ref _contactPerson, value);
        }

        /// <summary>
        /// Represents the container number
        /// </summary>
        string _containerNumber;
        public string ContainerNumber
        {
            get { return _containerNumber; }
            set => SetProperty(ref _containerNumber, value);
        }

        /// <summary>
        /// Represents the component name
        /// </summary>
        string _componentName;
        public string ComponentName
        {
            get { return _componentName; }
            set => SetProperty(ref _componentName, value);
        }

        /// <summary>
        /// Represents the component weight
        /// </summary>
        string _componentWeight;
        /// <summary>
        /// Measurements such as weight, tara and the dimensions are kept as strings, exactly as
        /// entered, with no numeric parsing in the model.
        /// </summary>
        public string ComponentWeight
        {
            get { return _componentWeight; }
            set => SetProperty(ref _componentWeight, value);
        }

        /// <summary>
        /// Represents the comment of Component
        /// </summary>
        string _comment;
        public string Comment
        {
            get { return _comment; }
            set => SetProperty(ref _comment, value);
        }

        /// <summary> 
        /// Represents the internal unit
        /// </summary>
        string _tara;
        public string Tara
        {
            get { return _tara; }
            set => SetProperty(ref _tara, value);
        }

        /// <summary>
        /// Represents the number of component types
        /// </summary>
        string _content;
        public string Content
        {
            get { return _content; }
            set => SetProperty(ref _content, value);
        }

        /// <summary>
        /// Represents the value of the batch factor
        /// </summary>
        string _batchFactor;
        public string BatchFactor
        {
            get { return _batchFactor; }
            set => SetProperty(ref _batchFactor, value);
        }

        /// <summary>
        /// Represents the position of component layers on top of each other
        /// </summary>
        string _stackingPrinciple;
        public string StackingPrinciple
        {
            get { return _stackingPrinciple; }
            set => SetProperty(ref _stackingPrinciple, value);
        }

        /// <summary> 
        /// Represents the foldable component if possible
        /// </summary>
        bool _isFoldable;
        public bool IsFoldable
        {
            get { return _isFoldable; }
            set => SetProperty(ref _isFoldable, value);
        }

        /// <summary>
        /// Represents the height when the container is folded
        /// </summary>
        string _heightFolded;
        public string HeightFolded
        {
            get { return _heightFolded; }
            set => SetProperty(ref _heightFolded, value);
        }

        /// <summary>
        /// Represents the telephone number of contact person
        /// </summary>
        public string _telephoneNumber;
        /// <summary>
        /// The backing field is public, and SQLite-net maps public properties only, so the field
        /// does not become a column of its own.
        /// </summary>
        public string TelephoneNumber
        {
            get { return _telephoneNumber; }
            set => SetProperty(ref _telephoneNumber, value);
        }

        /// <summary>
        /// Represents the component length
        /// </summary>
        string _length;
        public string Length
        {
            get { return _length; }
            set => SetProperty(ref _length, value);
        }

        /// <summary>
        /// Represents the component breadth
        /// </summary>
        string _breadth;
        public string Breadth
        {
            get { return _breadth; }
            set => SetProperty(ref _breadth, value);
        }

        /// <summary>
        /// Represents the component height
        /// </summary>
        string _height;
        public string Height
        {
            get { return _height; }
            set => SetProperty(ref _height, value);
        }

        /// <summary>
        /// Represents the captured / not
        /// </summary>
        bool _isCaptured;
        /// <summary>
        /// This flag and ImageBase64String are independent. Setting one does not update the other.
        /// </summary>
        public bool IsCaptured
        {
            get { return _isCaptured; }
            set => SetProperty(ref _isCaptured, value);
        }

        /// <summary>
        /// Represents the image bytes in string
        /// </summary>
        public string ImageBase64String { get; set; }

        /// <summary>
        /// Represents additional inputs in json format
        /// </summary>
        public string AdditionalInputsJson { get; set; }

        /// <summary>
        /// Represents additional telephone details in json format
        /// </summary>
        public string AdditionalTelephonesJson { get; set; }

        /// <summary>
        /// Represensts the logs list in json format
        /// </summary>
        public string SteelProtocolsJson { get; set; }

        /// <summary>
        /// Represents the additional inputs type
        /// </summary>
        [Ignore]
        public List<AdditionalInput> AdditionalInputs { get; set; }

        /// <summary>
        /// Represents the additional telephone numbers
        /// </summary>
        [Ignore]
        public List<AdditionalPhone> AdditionalTelephoneNumbers { get; set; }

        /// <summary>
        /// Represents the steel protocols list
        /// </summary>
        [Ignore]
        public List<SteelProtocol> SteelProtocols { get; set; }

        /// <summary>
        /// Represents the steel to display
        /// </summary>
        [Ignore]
        public string DisplaySteelName => $"{ ComponentName } { ContainerNumber }";
    }
}
