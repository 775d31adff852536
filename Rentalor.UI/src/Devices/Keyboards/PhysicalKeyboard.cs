/*
 * Concrete keyboard adding nothing to its base; the parameterless constructor chains to the base
 * one and leaves DeviceInfo and Settings null.
 */
using Rentalor.Devices;
using Rentalor.UI.Devices.Mice;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// A physical keyboard.
    /// </summary>
    public class PhysicalKeyboard: Keyboard
    {
        public PhysicalKeyboard(DeviceInfo deviceInfo, KeyboardSettings settings)
            : base(deviceInfo, settings)
        {
        }

        public PhysicalKeyboard()
        {
        }
    }
}
