using System.Runtime.InteropServices;

namespace Rentalor.Devices.Native
{
    /// <summary>
    /// cbSize holds the size of the native header only, not of the whole buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        public int cbSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)NativeConst.DevicePathMaxLength)]
        public string DevicePath;
    }
}
