using NLog;
using Rentalor.Devices.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Rentalor.Devices
{
    
    public class DeviceEnumerator : IDeviceEnumerator
    {
        public DeviceEnumerator(IDeviceInfoFactory deviceInfoFactory)
        {
            InfoFactory = deviceInfoFactory;
        }

        public IDeviceInfoFactory InfoFactory { get; set; }

        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lists every present mouse- and keyboard-class device under the HID enumerator; devices
        /// whose info cannot be built are logged and skipped.
        /// </summary>
        public IEnumerable<DeviceInfo> EnumerateAllDevices()
        {
            List<DeviceInfo> devices = new List<DeviceInfo>();
            
            IntPtr hardwareDevInfo;
            SP_DEVINFO_DATA data = new SP_DEVINFO_DATA();
            uint flags = NativeConst.DIGCF_ALLCLASSES | NativeConst.DIGCF_PRESENT;
            // Passing "HID" as the enumerator restricts the set to devices that HID enumerated;
            // ALLCLASSES is needed because no class GUID is given.
            hardwareDevInfo = NativeMethods.SetupDi.SetupDiGetClassDevs(IntPtr.Zero, "HID", IntPtr.Zero, flags);

            if (hardwareDevInfo == NativeConst.INVALID_HANDLE_VALUE)
            {
                // The handle is invalid: most possible reason for this is that we don't
                // have access to this device info set
                var err = Marshal.GetLastWin32Error();
                Log.Error($"EnumerateAllDevices SetupDiGetClassDevs failed. Error Code {err}");
                throw new Win32Exception(err);
            }
            else
            {
                try
                {
                    uint memberIndex = 0;

                    while (true)
                    {
                        // we have to initialize this
                        data.cbSize = (uint)Marshal.SizeOf(data);

                        // attempt to fill the devInfo structure with the next instance
                        // from the copyList that we created
                        if (!NativeMethods.SetupDi.SetupDiEnumDeviceInfo(hardwareDevInfo, memberIndex, ref data))
                        {
                            // something bad has occurred
                            if (Marshal.GetLastWin32Error() == NativeConst.ERROR_NO_MORE_ITEMS)
                            {
                                // the end of the list, so just exit
                                break;
                            }
                            // Error text comes from the last Win32 error that is read again here;
                            // ERROR_NO_MORE_ITEMS was already handled, so this is a genuine
                            // failure.
                            int err = Marshal.GetLastWin32Error();
                            Log.Error($"EnumerateAllDevices SetupDiEnumDeviceInfo failed. Error Code {err}");
                            throw new Win32Exception(err);
                        }

                        // buffer for the device instance id
                        StringBuilder deviceId = new StringBuilder(NativeConst.MAX_DEVICE_ID_LEN * Marshal.SystemDefaultCharSize);
                       
                        // only mouse and keyboard class devices are added
                        int bytesWritten = 0;
                        // The class filter is applied before asking for the id, so other HID
                        // devices never cost a SetupDi call.
                        if (data.classGuid == DeviceGuids.MouseClass || data.classGuid == DeviceGuids.KeyboardClass)
                        {
                            // Capacity is counted in characters, and MAX_DEVICE_ID_LEN times the
                            // char size gives room for 400 characters on Unicode builds.
                            if (!NativeMethods.SetupDi.SetupDiGetDeviceInstanceId(hardwareDevInfo, ref data, deviceId, deviceId.Capacity, out bytesWritten))
                            {
                                // something bad has occurred
                                int err = Marshal.GetLastWin32Error();
                                Log.Error($"EnumerateAllDevices SetupDiGetDeviceInstanceId failed. Error Code {err}");
                                throw new Win32Exception(err);

                            }

                            // Any exception from the factory is swallowed here, so the list holds
                            // only the devices that succeeded.
                            try // a failing device does not break the enumeration
                            {
                                // Create the device info class and set values to it.
                                devices.Add(this.InfoFactory.Create(deviceId.ToString()));
                            }
                            catch (Exception e)
                            {
                                Log.Error(e, $"Failed to add the device. Instance Id: {deviceId}");
                            }
                        }

                        // move to the next device
                        ++memberIndex;
                    }
                }
                finally
                {
                    NativeMethods.SetupDi.SetupDiDestroyDeviceInfoList(hardwareDevInfo);
                }
            }
            return devices;
        }

        /// <summary>
        /// Enumerates the Rentalor mouse and keyboard devices.
        /// </summary>
        /// <returns>The Rentalor mice followed by the Rentalor keyboards.</returns>
        public IEnumerable<DeviceInfo> EnumerateRentalorDevices()
        {
            // Both lists are fully built before concatenation, so the mice always come ahead of
            // the keyboards.
            var mice = this.EnumerateRentalorDevices(DeviceType.Mouse);
            var keyboards = this.EnumerateRentalorDevices(DeviceType.Keyboard);

            return mice.Concat(keyboards);
        }

        /// <summary>
        /// Enumerates the Rentalor devices of the given type through their driver interface.
        /// </summary>
        /// <returns>The devices found.</returns>
        /// <param name="deviceType">Either <see cref="DeviceType.Mouse"/> or <see cref="DeviceType.Keyboard"/>.</param>
        public IEnumerable<DeviceInfo> EnumerateRentalorDevices(DeviceType deviceType)
        {
            List<DeviceInfo> rentalorDevices = new List<DeviceInfo>();

            Guid driverInterfaceGuid;
            if (deviceType == DeviceType.Mouse)
            {
                // Rentalor devices are found through their own driver interface GUIDs, not through
                // the standard mouse and keyboard classes.
                driverInterfaceGuid = DeviceGuids.DevInterfacePimou;
            }
            else if (deviceType == DeviceType.Keyboard)
            {
                driverInterfaceGuid = DeviceGuids.DevInterfacePikbd;
            }
            else
            {
                throw new ArgumentException("Can only get either mouse or keyboard devices.", nameof(deviceType));
            }

            uint flags = NativeConst.DIGCF_PRESENT | NativeConst.DIGCF_DEVICEINTERFACE;
            IntPtr hardwareDevInfo = NativeMethods.SetupDi.SetupDiGetClassDevs(ref driverInterfaceGuid, null, IntPtr.Zero, flags);

            if (hardwareDevInfo == NativeConst.INVALID_HANDLE_VALUE)
            {
                // The handle is invalid: most possible reason for this is that we don't
                // have access to this device info set
                var err = Marshal.GetLastWin32Error();
                Log.Error($"EnumerateRentalorDevices SetupDiGetClassDevs failed. Error Code {err}");
                throw new Win32Exception(err);
            }
            else
            {
                try
                {

                    SP_DEVINFO_DATA data = new SP_DEVINFO_DATA();
                    uint memberIndex = 0;

                    while (true)
                    {
                        // we have to initialize this
                        data.cbSize = (uint)Marshal.SizeOf(data);

                        // attempt to fill the devInfo structure with the next instance
                        // from the copyList that we created
                        if (!NativeMethods.SetupDi.SetupDiEnumDeviceInfo(hardwareDevInfo, memberIndex, ref data))
                        {
                            // something bad has occurred
                            if (Marshal.GetLastWin32Error() == NativeConst.ERROR_NO_MORE_ITEMS)
                            {
                                // the end of the list, so just exit
                                break;
                            }
                            int err = Marshal.GetLastWin32Error();
                            Log.Error($"EnumerateRentalorDevices SetupDiEnumDeviceInfo failed. Error Code {err}");
                            throw new Win32Exception(err);
                        }

                        // the device info is created for the parent device of this instance
                        uint parentId = 0;
                        // The interface is on a child devnode; the parent's instance id is what
                        // the factory needs to find the HID path and registry details.
                        int result = NativeMethods.CM.CM_Get_Parent(out parentId, data.devInst, 0);
                        if (result != NativeConst.CR_SUCCESS)
                        {
                            // something bad has occurred; CM_ calls return their CONFIGRET code
                            // and set no last error
                            Log.Error($"EnumerateRentalorDevices CM_Get_Parent failed. CONFIGRET {result}");
                            throw new Win32Exception($"CM_Get_Parent failed with CONFIGRET {result}");
                        }

                        string parentDeviceInstanceId = null;
                        try
                        {
                            // Stays null in the log message when reading the parent id fails.
                            parentDeviceInstanceId = DeviceInfoFactory.GetDeviceIdFromDevNode(parentId);

                            DeviceInfo deviceInfo = this.InfoFactory.Create(parentDeviceInstanceId);
                            // Reuses memberIndex, which relies on device info entries and
                            // interface entries coming back in the same order in this interface
                            // set.
                            deviceInfo.DriverInterfacePath = this.GetDriverInterfacePath(hardwareDevInfo, driverInterfaceGuid, memberIndex);
                            rentalorDevices.Add(deviceInfo);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, $"Failed to add the Rentalor device. parentDeviceInstanceId: {parentDeviceInstanceId}");
                        }

                        // move to the next device
                        ++memberIndex;
                    }
                }
                finally
                {
                    NativeMethods.SetupDi.SetupDiDestroyDeviceInfoList(hardwareDevInfo);
                }
            }

            return rentalorDevices;
        }

        /// <summary>
        /// Returns the interface path at the given index, or null once the index is past the end.
        /// </summary>
        private string GetDriverInterfacePath(IntPtr hDevInfo, Guid driverInterfaceGuid, uint memberIndex)
        {


            SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new SP_DEVICE_INTERFACE_DATA();
            deviceInterfaceData.cbSize = Marshal.SizeOf(deviceInterfaceData);

            if (!NativeMethods.SetupDi.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref driverInterfaceGuid, memberIndex, ref deviceInterfaceData))
            {
                // something bad has occurred
                if (Marshal.GetLastWin32Error() == NativeConst.ERROR_NO_MORE_ITEMS)
                {
                    // the end of the list, so just exit
                    return null;
                }
                // something bad has occurred
                int err = Marshal.GetLastWin32Error();
                Log.Error($"GetDriverInterfacePath SetupDiEnumDeviceInterfaces failed. Error Code {err}");
                throw new Win32Exception(err);
            }

            uint requiredBufferSize = 0;
            SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
            SP_DEVINFO_DATA deviceInfoData = new SP_DEVINFO_DATA();
            deviceInfoData.cbSize = (uint)Marshal.SizeOf(deviceInfoData);

            // Same header-size rule as in the factory: 8 for 64-bit, and 4 plus one character for
            // 32-bit.
            if (Environment.Is64BitProcess)
            {
                deviceInterfaceDetailData.cbSize = 8;
            }
            else
            {
                deviceInterfaceDetailData.cbSize = 4 + Marshal.SystemDefaultCharSize;
            }

            if (!NativeMethods.SetupDi.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref deviceInterfaceData, ref deviceInterfaceDetailData, NativeConst.DevicePathMaxLength, ref requiredBufferSize, ref deviceInfoData))
            {
                // something bad has occurred
                int err = Marshal.GetLastWin32Error();
                Log.Error($"GetDriverInterfacePath SetupDiGetDeviceInterfaceDetail failed. Error Code {err}");
                throw new Win32Exception(err);
            }

            return deviceInterfaceDetailData.DevicePath;
        }
    }
}
