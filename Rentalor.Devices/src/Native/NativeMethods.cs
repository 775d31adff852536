/*
 * P/Invoke declarations for walking SetupAPI device sets, reading instance ids, registry
 * properties and parents, and querying HID devices through a file handle. Calls with SetLastError
 * leave their failure code for Marshal.GetLastWin32Error; the CM calls return a CONFIGRET instead,
 * zero meaning success.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Rentalor.Devices.Native
{
    /// <summary>
    /// The SetupAPI, CfgMgr, HID and kernel32 calls that the device classes make.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Opens a device path as a file; the SafeFileHandle closes it when disposed, and an
        /// invalid handle signals failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes, FileMode dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// Fills the caller's SYSTEM_INFO with the real processor architecture, even when a 32-bit
        /// process runs under WOW64.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        public static class SetupDi
        {
            /// <summary>
            /// This overload takes the class GUID as a pointer, so IntPtr.Zero can be passed for no
            /// class filter. Failure returns INVALID_HANDLE_VALUE, not zero.
            /// </summary>
            [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern IntPtr SetupDiGetClassDevs(IntPtr ClassGuid, string Enumerator, IntPtr hwndParent, uint Flags);

            [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, IntPtr hwndParent, uint Flags);

            /// <summary>
            /// Returns false once MemberIndex passes the last device, so callers count up from zero
            /// until it fails; DeviceInfoData.cbSize must be set first.
            /// </summary>
            [DllImport("setupapi.dll", SetLastError = true)]
            public static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

            [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool SetupDiGetDeviceInstanceId(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, StringBuilder DeviceInstanceId, int DeviceInstanceIdSize, out int RequiredSize);

            [DllImport("setupapi.dll", SetLastError = true)]
            public static extern bool SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, IntPtr DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

            [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, ref SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, ref uint RequiredSize, ref SP_DEVINFO_DATA DeviceInfoData);

            /// <summary>
            /// Called with a zero buffer size, it fails but reports the bytes needed in
            /// RequiredSize, so the caller can allocate PropertyBuffer and call again.
            /// </summary>
            [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, uint Property, out uint PropertyRegDataType, IntPtr PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize);

            /// <summary>
            /// Frees a set that SetupDiGetClassDevs returned; every set obtained must be freed
            /// once.
            /// </summary>
            [DllImport("setupapi.dll", SetLastError = true)]
            public static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);
        }

        public static class CM
        {
            [DllImport("setupapi.dll")]
            public static extern int CM_Get_Parent(out uint pdnDevInst, uint dnDevInst, int ulFlags);

            /// <summary>
            /// Writes the device instance id into the caller's buffer; BufferLen counts characters.
            /// </summary>
            [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
            public static extern int CM_Get_Device_ID(uint dnDevInst, IntPtr Buffer, int BufferLen, int ulFlags);
        }

        public static class HidD
        {
            [DllImport("hid.dll", SetLastError = true)]
            public static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, out HIDD_ATTRIBUTES Attributes);

            /// <summary>
            /// The product string is always wide characters, whatever the character set.
            /// </summary>
            [DllImport("hid.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool HidD_GetProductString(SafeFileHandle HidDeviceObject, StringBuilder Buffer, int BufferLength);
        }
    }
}
