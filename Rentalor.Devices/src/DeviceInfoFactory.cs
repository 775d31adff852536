/*
 * Builds a DeviceInfo for one device instance id. It finds the id's interface path among present
 * mouse interfaces, then keyboard interfaces, reads the HID ids and product string through that
 * path, resolves names from the product lookup, and types the device by its registry class GUID.
 * The path search maps each interface back to an instance id through GetDeviceIdFromDevNode, which
 * DeviceEnumerator also uses for parent nodes. Each device set is destroyed in a finally block.
 */
using System;

namespace Rentalor.Devices
{
    using Native;
    using NLog;
    using Rentalor.Devices.ProductLookup;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    public class DeviceInfoFactory : IDeviceInfoFactory
    {
        public DeviceInfoFactory(IHidProductLookupService hidProductLookup, IDevicePropertiesLookup properties)
        {
            HidProductLookup = hidProductLookup;
            DeviceProperties = properties;
        }

        public IHidProductLookupService HidProductLookup { get; set; }
        public IDevicePropertiesLookup DeviceProperties { get; set; }

        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();



        /// <summary>
        /// Creates an instance of the <see cref="DeviceInfo"/> class for the given device instance id.
        /// </summary>
        /// <param name="deviceInstanceId">The device instance id.</param>
        /// <returns>An instance of the <see cref="DeviceInfo"/> class for the given device instance id.</returns>
        public DeviceInfo Create(string deviceInstanceId)
        {
            if (string.IsNullOrEmpty(deviceInstanceId)) throw new ArgumentException("The device instance id can not be null or empty.", "deviceInstanceId");

            Log.Info($"Creating device info for: {deviceInstanceId}");

            // A null result means that no present mouse or keyboard interface belongs to this id.
            string devicePath = GetDevicePathFromDeviceInstanceId(deviceInstanceId);

            HidAttributes hidAttrs = DeviceProperties.GetHidAttributes(devicePath);
            string hidProductString = DeviceProperties.GetHidProductString(devicePath);
            HidProductInfo productInfo = HidProductLookup.QueryProductInfo(hidAttrs.VendorId, hidAttrs.ProductId);

            DeviceRegistryProperties registryProperties = DeviceProperties.GetRegistryProperties(deviceInstanceId);

            // Any class other than the two standard ones leaves the type as Other.
            DeviceType deviceType = DeviceType.Other;
            // Guid.Parse throws when the registry gives no class GUID or one it cannot read, so
            // such a device makes Create throw; DeviceEnumerator catches and logs this for each
            // device.
            Guid createdDeviceClassGuid = Guid.Parse(registryProperties.ClassGuid);
            if (createdDeviceClassGuid == DeviceGuids.MouseClass)
            {
                deviceType = DeviceType.Mouse;
            }
            else if (createdDeviceClassGuid == DeviceGuids.KeyboardClass)
            {
                deviceType = DeviceType.Keyboard;
            }

            // The path and instance id are stored upper-cased with the invariant culture, while
            // the native searches above used the id as the caller gave it.
            return new DeviceInfo
            {
                DevicePath = devicePath.ToUpperInvariant(),
                Enumerator = registryProperties.Enumerator,
                DeviceInstanceId = deviceInstanceId.ToUpperInvariant(),
                ProductString = hidProductString,
                ProductInfo = productInfo,
                DeviceType = deviceType,
                Description = registryProperties.DeviceDescription,
                Manufacturer = registryProperties.Manufacturer,
                HardwareId = registryProperties.HardwareId
            };
        }

        private static string GetDevicePathFromDeviceInstanceId(string deviceInstanceId)
        {
            // The ?? stops at the first non-null path, so the keyboard set is opened only when no
            // mouse interface matched.
            return GetDevicePathFromDeviceInstanceId(deviceInstanceId, DeviceGuids.DevInterfaceMouse) ??
                   GetDevicePathFromDeviceInstanceId(deviceInstanceId, DeviceGuids.DevInterfaceKeyboard);
        }

        /// <summary>
        /// Search for a deviceinstances path, which corresponds to the given DeviceInstanceId
        /// </summary>
        private static string GetDevicePathFromDeviceInstanceId(string deviceInstanceId, Guid devInterfaceGuid)
        {
            uint memberIndex = 0;
            SP_DEVICE_INTERFACE_DATA devInterfaceData = new SP_DEVICE_INTERFACE_DATA();
            // Lists only present devices that expose this interface class; DIGCF_DEVICEINTERFACE
            // makes the GUID an interface GUID rather than a setup class.
            IntPtr hardwareDevInfo = NativeMethods.SetupDi.SetupDiGetClassDevs(ref devInterfaceGuid, null, IntPtr.Zero, NativeConst.DIGCF_PRESENT | NativeConst.DIGCF_DEVICEINTERFACE);
            if (hardwareDevInfo == NativeConst.INVALID_HANDLE_VALUE)
            {
                throw new Win32Exception();
            }

            try
            {
                bool isRemaining = true;
                while (isRemaining)
                {
                    devInterfaceData.cbSize = Marshal.SizeOf(devInterfaceData);
                    // Any failure, including reaching the end of the list, ends the loop and leads
                    // to the null return.
                    isRemaining = NativeMethods.SetupDi.SetupDiEnumDeviceInterfaces(hardwareDevInfo, IntPtr.Zero, ref devInterfaceGuid, memberIndex, ref devInterfaceData);
                    if (isRemaining)
                    {
                        SP_DEVINFO_DATA data = new SP_DEVINFO_DATA();
                        data.cbSize = (uint)Marshal.SizeOf(data);
                        SP_DEVICE_INTERFACE_DETAIL_DATA detail_data = new SP_DEVICE_INTERFACE_DETAIL_DATA();
                        // cbSize gives only the fixed header of the detail struct, not its whole
                        // managed size: 8 in a 64-bit process, and on 32-bit a DWORD plus one
                        // character, for example 4 + 2 = 6 with Unicode.
                        if (IntPtr.Size == 8)
                        {
                            detail_data.cbSize = 8;
                        }
                        else
                        {
                            detail_data.cbSize = 4 + Marshal.SystemDefaultCharSize;
                        }
                        uint requiredLength = 0;
                        uint bufferSize = NativeConst.DevicePathMaxLength;
                        bool isDetails = NativeMethods.SetupDi.SetupDiGetDeviceInterfaceDetail(hardwareDevInfo, ref devInterfaceData, ref detail_data, bufferSize, ref requiredLength, ref data);

                        // A failed detail call skips this interface without logging, and the
                        // search moves on to the next index.
                        if (isDetails)
                        {
                            // Each interface's owning devnode is turned back into its instance id
                            // and compared ordinally without regard to case, so the caller's
                            // casing need not match.
                            if (GetDeviceIdFromDevNode(data.devInst).Equals(deviceInstanceId, StringComparison.OrdinalIgnoreCase))
                            {
                                return detail_data.DevicePath;
                            }
                        }

                        memberIndex++;
                    }
                }
            }
            finally
            {
                NativeMethods.SetupDi.SetupDiDestroyDeviceInfoList(hardwareDevInfo);
            }

            return null;
        }

        public static string GetDeviceIdFromDevNode(uint devNode)
        {
            // Room for 256 characters, which is 512 bytes when characters take two bytes.
            int bufferSize = 256 * Marshal.SystemDefaultCharSize;
            IntPtr buffer = Marshal.AllocHGlobal(bufferSize);
            // Any CONFIGRET other than success frees the buffer before throwing.
            if (NativeMethods.CM.CM_Get_Device_ID(devNode, buffer, bufferSize, 0) != NativeConst.CR_SUCCESS)
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
                throw new Win32Exception();
            }
            string deviceId = Marshal.PtrToStringAuto(buffer);
            Marshal.FreeHGlobal(buffer);
            return deviceId;
        }
    }
}
