using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;

namespace RackLog.Models
{
    /// <summary>
    /// Base class for bindable models. Every property that goes through SetProperty raises
    /// PropertyChanged when its value actually changes.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Initialize the property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initialize the property changed
        /// </summary>
        /// <typeparam name="T">Represents generic type</typeparam>
        /// <param name="storage">Represents the value</param>
        /// <param name="value">Indicate whether property changed</param>
        /// <param name="propertyName">Indicates the property name</param>
        /// <returns>Returns whether property changed</returns>
        protected bool SetProperty<T>(ref T storage, T value,
            [CallerMemberName] string propertyName = null)
        {
            // When the value is equal, nothing is stored and no event fires, which avoids
            // redundant UI refreshes. Strings compare by value, while collections compare by
            // reference.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            // The name comes from CallerMemberName, so when called from a setter it is that
            // property's name.
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Initialize the method to give property name
        /// </summary>
        /// <param name="propertyName">Indicates the property name</param>
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
