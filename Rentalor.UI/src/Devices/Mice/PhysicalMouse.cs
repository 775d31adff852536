using Rentalor.Devices;
using Rentalor.UI.Devices.Keyboards;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;

namespace Rentalor.UI.Devices.Mice
{
    /// <summary>
    /// A physical mouse.
    /// </summary>
    public class PhysicalMouse: Mouse
    {
        /// <summary>
        /// Settings is passed to the base constructor, which centres the cursor on its bounds; a
        /// null value leaves the cursor at the origin.
        /// </summary>
        public PhysicalMouse(DeviceInfo deviceInfo, MouseSettings settings) : base(deviceInfo, settings)
        {
        }

        /// <summary>
        /// Parameterless constructor for XML deserialization; device info and settings are filled
        /// in afterwards.
        /// </summary>
        public PhysicalMouse()
            : this(null, null)
        {
        }
        
        /// <summary>
        /// Gets or sets the keyboard associated with this mouse (if any).
        /// </summary>
        [XmlIgnore]
        public PhysicalKeyboard Keyboard
        {
            get;
            set;
        }
    }
}
