using Caliburn.Micro;
using Rentalor.Devices;
using Rentalor.Common;
using Rentalor.UI.Devices.InputState;
using Rentalor.UI.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace Rentalor.UI.Devices.Mice
{
    /// <summary>
    /// Represents a PI mouse with a corresponding input device.
    /// </summary>
    public abstract class Mouse: INotifyPropertyChanged
    {
        Point cursorPosition;
        
        /// <summary>
        /// Settings may be null here; the cursor position then starts at (0, 0) instead of the
        /// centre of the display bounds.
        /// </summary>
        protected Mouse(DeviceInfo deviceInfo, MouseSettings settings)
        {
            DeviceInfo = deviceInfo;
            Settings = settings;

            DeviceInputState = new DeviceInputState();
            
            if (settings != null)
            {
                // The centre of the display bounds; for bounds 1920x1080 at (1920, 0) the cursor
                // starts at (2880, 540).
                CursorPosition = new Point(settings.CursorDisplayBounds.X + settings.CursorDisplayBounds.Width / 2, settings.CursorDisplayBounds.Y + settings.CursorDisplayBounds.Height / 2);
            }
            else
            {
                CursorPosition = new Point(0, 0);
            }            
        }

        /// <summary>
        /// Used by XML deserialization, so DeviceInfo and Settings stay null until the serializer
        /// sets them.
        /// </summary>
        protected Mouse()
            : this(null, null)
        {
        }
        
        /// <summary>
        /// Gets or sets the input source for this mouse.
        /// </summary>
        [XmlIgnore]
        internal IInputSource<MouseInputDataEventArgs> InputSource
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the mouse's device info.
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the mouse's input settings.
        /// </summary>
        public MouseSettings Settings
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the mouse's current keyboard input state.
        /// </summary>
        [XmlIgnore]
        internal DeviceInputState DeviceInputState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the mouse's cursor position.
        /// </summary>
        public Point CursorPosition
        {
            get
            {
                return cursorPosition;
            }

            set
            {
                // Always raises the change event, even when the new point equals the old one.
                cursorPosition = value;
                OnPropertyChanged("CursorPosition");
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Throws if DeviceInfo is null, as it is right after the parameterless constructor.
        /// </summary>
        public override string ToString()
        {
            return DeviceInfo.FriendlyName;
        }
    }
}
