using Rentalor.Devices;
using Rentalor.UI.Devices.Mice;
using System.Xml.Serialization;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// Represents a PI keyboard with a corresponding input device.
    /// </summary>
    public abstract class Keyboard
    {
        protected Keyboard(DeviceInfo deviceInfo, KeyboardSettings settings)
        {
            DeviceInfo = deviceInfo;
            Settings = settings;            
        }

        protected Keyboard()
            : this(null, null)
        {
        }

        /// <summary>
        /// Gets or sets the input source for this keyboard.
        /// </summary>
        [XmlIgnore]
        public IInputSource<KeyboardInputDataEventArgs> InputSource
        {
            // Not serialized; it must be assigned before a KeyboardInputProcessor is created for
            // this keyboard.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the mouse associated with this keyboard.
        /// </summary>
        public Mouse Mouse
        {
            // Keystrokes are applied to this mouse's key state and cursor position, so one mouse
            // can serve several keyboards.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device info associated with this keyboard.
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the keyboard settings.
        /// </summary>
        public KeyboardSettings Settings
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Throws if DeviceInfo is null, as after the parameterless constructor.
            return DeviceInfo.FriendlyName;
        }
    }
}
