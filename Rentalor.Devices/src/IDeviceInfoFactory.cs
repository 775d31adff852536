/*
 * Builds a DeviceInfo from a device instance ID string.
 */
namespace Rentalor.Devices
{
    public interface IDeviceInfoFactory
    {
        DeviceInfo Create(string deviceInstanceId);
    }
}
