using System;
using System.Runtime.InteropServices;


namespace Rentalor.Devices.Native
{
    /// <summary>
    /// SetupAPI device-info record. cbSize holds the structure's own marshaled size.
    /// </summary>
    internal struct SP_DEVINFO_DATA
    {
        public UInt32 cbSize;
        public Guid classGuid;
        public UInt32 devInst;
        public IntPtr reserved;
    }
}
