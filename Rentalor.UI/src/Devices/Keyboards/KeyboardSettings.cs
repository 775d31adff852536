/*
 * Holds per-keyboard options with change notification; its one flag, DisableHotkeys, raises
 * PropertyChanged on every assignment, even when the value does not change.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// Contains input settings for a keyboard, including appearance and input
    /// behavior.
    /// </summary>
    public class KeyboardSettings: INotifyPropertyChanged
    {
        bool disableHotkeys;

        /// <summary>
        /// An empty constructor leaves DisableHotkeys at false.
        /// </summary>
        public KeyboardSettings()
        {
            
        }

        public bool DisableHotkeys
        {
            get
            {
                return disableHotkeys;
            }

            set
            {
                disableHotkeys = value;
                OnPropertyChanged("DisableHotkeys");
            }            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
