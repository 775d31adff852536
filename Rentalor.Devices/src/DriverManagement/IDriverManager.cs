/*
 * Installs or removes drivers for a device. The overloads without forceUseLegacy behave as if it
 * were false.
 */
namespace Rentalor.Devices.DriverManagement
{
    public interface IDriverManager
    {
        DriverTaskResult InstallDriver(DeviceInfo device, DriverInfo driver);
        DriverTaskResult InstallDriver(DeviceInfo device, DriverInfo driver, bool forceUseLegacy);

        DriverTaskResult ResetDriver(DeviceInfo device);
        DriverTaskResult ResetDriver(DeviceInfo device, bool forceUseLegacy);
    }
}
