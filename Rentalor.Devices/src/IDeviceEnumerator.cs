using System.Collections.Generic;
using System.ComponentModel;

namespace Rentalor.Devices
{
    /// <summary>
    /// Description attributes hold the plural display name for each device group.
    /// </summary>
    public enum DeviceType
    {
        [Description("Mice")]
        Mouse,

        [Description("Keyboards")]
        Keyboard,

        [Description("Others")]
        Other,
    }

    /// <summary>
    /// Lists devices either across the whole system or filtered to Rentalor devices.
    /// </summary>
    public interface IDeviceEnumerator
    {
        // Other
        IEnumerable<DeviceInfo> EnumerateAllDevices();

        // Rentalor
        IEnumerable<DeviceInfo> EnumerateRentalorDevices();
        /// <summary>
        /// Narrows Rentalor devices to a single DeviceType.
        /// </summary>
        IEnumerable<DeviceInfo> EnumerateRentalorDevices(DeviceType deviceType);
    }
}
