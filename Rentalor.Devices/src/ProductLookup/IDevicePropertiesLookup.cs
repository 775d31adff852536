using Rentalor.Devices.Native;
using Microsoft.Win32.SafeHandles;

namespace Rentalor.Devices.ProductLookup
{
    /// <summary>
    /// Reads a device's registry properties by instance ID, and its HID attributes and product
    /// string by device path.
    /// </summary>
    public interface IDevicePropertiesLookup
    {
        DeviceRegistryProperties GetRegistryProperties(string deviceInstanceId);
        HidAttributes GetHidAttributes(string devicePath);
        string GetHidProductString(string devicePath);
    }
}
