/*
 * Reads device facts through two channels: HID queries on an opened device path (vendor and
 * product ids, product string) and SetupDi registry properties looked up by device instance id.
 * HID failures are logged as warnings and return null instead of throwing, while the registry read
 * throws Win32Exception for unexpected errors. Each opened handle, device set and unmanaged buffer
 * is released before its method returns.
 */
using Microsoft.Win32.SafeHandles;
using NLog;
using Rentalor.Devices.Native;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Rentalor.Devices.ProductLookup
{
    public class DevicePropertiesLookup : IDevicePropertiesLookup
    {
        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        public HidAttributes GetHidAttributes(string devicePath)
        {
            HIDD_ATTRIBUTES attrs = new HIDD_ATTRIBUTES();
            attrs.VendorID = 0x0;
            attrs.ProductID = 0x0;
            attrs.Size = 0;
            attrs.VersionNumber = 0;

            // A desired access of 0 opens the device only to query its attributes, without read or
            // write rights.
            using (SafeFileHandle hidHandle = NativeMethods.CreateFile(
                devicePath,
                0,
                FileShare.Read,
                IntPtr.Zero,
                FileMode.Open,                    // open existing
                0,
                IntPtr.Zero))
            {
                if (hidHandle.IsInvalid)
                {
                    int err = Marshal.GetLastWin32Error();
                    Log.Warn($"CreateFile failed for path {devicePath}. Last Win32 Error: {err}");
                    return null;
                }

                bool success = NativeMethods.HidD.HidD_GetAttributes(hidHandle, out attrs);

                if (!success)
                {
                    int err = Marshal.GetLastWin32Error();
                    Log.Warn($"HidD_GetAttributes failed for path {devicePath}. Last Win32 Error: {err}");
                    return null;
                }
            }


            // Only the vendor and product ids are kept; the version number that the query filled
            // in is dropped.
            return new HidAttributes(attrs.VendorID, attrs.ProductID);
        }

        public string GetHidProductString(string devicePath)
        {
            StringBuilder buffer = new StringBuilder(512);
            // Unlike GetHidAttributes, this opens the device with read and write sharing and
            // closes the handle by hand on each path instead of through a using block.
            SafeFileHandle hDevice = NativeMethods.CreateFile(
                devicePath,
                0,
                FileShare.ReadWrite,
                IntPtr.Zero,
                FileMode.Open,                    // open existing
                0,
                IntPtr.Zero);
            if (hDevice.IsInvalid)
            {
                int err = Marshal.GetLastWin32Error();
                Log.Warn($"CreateFile failed for path {devicePath}. Last Win32 Error: {err}");
                return null;
            }

            if (!NativeMethods.HidD.HidD_GetProductString(hDevice, buffer, buffer.Capacity))
            {
                int err = Marshal.GetLastWin32Error();
                Log.Warn($"HidD_GetProductString failed for path {devicePath}. Last Win32 Error: {err}");
                hDevice.Close();
                return null;
            }
            hDevice.Close();
            return buffer.ToString();
        }

        public DeviceRegistryProperties GetRegistryProperties(string deviceInstanceId)
        {
            IntPtr hDevInfo;
            SP_DEVINFO_DATA DeviceInfoData = new SP_DEVINFO_DATA();
            // DIGCF_DEVICEINTERFACE lets the enumerator argument be a device instance id, so the
            // set holds just that device; with DIGCF_ALLCLASSES no class GUID is needed.
            uint flags = NativeConst.DIGCF_ALLCLASSES | NativeConst.DIGCF_PRESENT | NativeConst.DIGCF_DEVICEINTERFACE;
            var properties = new DeviceRegistryProperties();

            // Get the device information set for the given device instance id
            hDevInfo = NativeMethods.SetupDi.SetupDiGetClassDevs(IntPtr.Zero, deviceInstanceId, IntPtr.Zero, flags);
            if (hDevInfo == NativeConst.INVALID_HANDLE_VALUE)
            {
                // The handle is invalid: most possible reason for this is that we don't
                // have access to this device info set
                throw new Win32Exception();
            }
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(DeviceInfoData);

            try
            {
                // Get the properties of the first device in the set
                if (NativeMethods.SetupDi.SetupDiEnumDeviceInfo(hDevInfo, 0, ref DeviceInfoData))
                {
                    // If index 0 cannot be enumerated, these reads are skipped, every property
                    // stays null and no error is raised.
                    properties.DeviceDescription = this.GetStringRegistryProperty(SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC, hDevInfo, DeviceInfoData);
                    properties.Manufacturer = this.GetStringRegistryProperty(SetupDiGetDeviceRegistryPropertyEnum.SPDRP_MFG, hDevInfo, DeviceInfoData);
                    properties.Enumerator = this.GetStringRegistryProperty(SetupDiGetDeviceRegistryPropertyEnum.SPDRP_ENUMERATOR_NAME, hDevInfo, DeviceInfoData);
                    // ClassGuid is kept as the registry string; DeviceInfoFactory parses it into a
                    // Guid.
                    properties.ClassGuid = this.GetStringRegistryProperty(SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASSGUID, hDevInfo, DeviceInfoData);
                    properties.Class = this.GetStringRegistryProperty(SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASS, hDevInfo, DeviceInfoData);
                    // The hardware id property is a multi-string, but the conversion below stops
                    // at the first null character, so only the first id is kept.
                    properties.HardwareId = this.GetStringRegistryProperty(SetupDiGetDeviceRegistryPropertyEnum.SPDRP_HARDWAREID, hDevInfo, DeviceInfoData);
                }
            }
            finally
            {
                // Clean up the resources
                NativeMethods.SetupDi.SetupDiDestroyDeviceInfoList(hDevInfo);
            }

            return properties;
        }

        /// <summary>
        /// Follows the SetupDi size-query pattern: the first call passes no buffer, learns the
        /// needed size from ERROR_INSUFFICIENT_BUFFER, then retries with a buffer of that size. For
        /// example, a description needing 40 bytes fails once, gets a 40-byte buffer, and succeeds
        /// on the second call.
        /// </summary>
        private string GetStringRegistryProperty(SetupDiGetDeviceRegistryPropertyEnum property, IntPtr hDevInfo, SP_DEVINFO_DATA deviceInfoData)
        {
            uint propertyRegDataType;
            IntPtr propertyBuffer = IntPtr.Zero;
            uint propertyBufferSize = 0;

            // The last argument writes the required size back into propertyBufferSize, and the
            // next pass allocates that many bytes.
            while (!NativeMethods.SetupDi.SetupDiGetDeviceRegistryProperty(hDevInfo, ref deviceInfoData, (uint)property, out propertyRegDataType, propertyBuffer, propertyBufferSize, out propertyBufferSize))
            {
                if (Marshal.GetLastWin32Error() == NativeConst.ERROR_INSUFFICIENT_BUFFER)
                {
                    // change the buffer size
                    if (propertyBuffer != IntPtr.Zero)
                    {
                        // Any earlier buffer is freed before a larger one replaces it, in case the
                        // size grew between calls.
                        Marshal.FreeHGlobal(propertyBuffer);
                    }
                    // Allocate memory for the buffer
                    propertyBuffer = Marshal.AllocHGlobal((int)propertyBufferSize);
                }
                else
                {
                    // something bad has occurred
                    int err = Marshal.GetLastWin32Error();
                    if (propertyBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(propertyBuffer);
                    }
                    Log.Warn($"SetupDiGetDeviceRegistryProperty failed for property {property}. Last Win32 Error: {err}");
                    // A property that the device does not have is left null.
                    if (err == NativeConst.ERROR_INVALID_DATA)
                    {
                        return null;
                    }
                    // Any other error throws, after the buffer has been freed above.
                    throw new Win32Exception(err);
                }
            }

            // PtrToStringAuto reads up to the first null character, in the platform's default
            // encoding.
            string propertyValue = Marshal.PtrToStringAuto(propertyBuffer);

            if (propertyBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(propertyBuffer);
            }

            return propertyValue;
        }

    }
}
