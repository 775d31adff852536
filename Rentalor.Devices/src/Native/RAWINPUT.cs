/*
 * Managed forms of the Raw Input device-list entry and registration records. The MarshalAs
 * attributes fix each field's native width: I4 for the 32-bit fields and U2 for the 16-bit usage
 * fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Rentalor.Devices.Native
{
    internal struct RAWINPUTDEVICELIST
    {
        public IntPtr hDevice;
        [MarshalAs(UnmanagedType.I4)]
        public int dwType;
    }

    internal struct RAWINPUTDEVICE
    {
        [MarshalAs(UnmanagedType.U2)]
        internal ushort usUsagePage;
        [MarshalAs(UnmanagedType.U2)]
        internal ushort usUsage;
        [MarshalAs(UnmanagedType.I4)]
        internal int dwFlags;
        internal IntPtr hwndTarget;
    }
}
