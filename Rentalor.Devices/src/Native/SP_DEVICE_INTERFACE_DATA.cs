using System;
using System.Runtime.InteropServices;


namespace Rentalor.Devices.Native
{
    /// <summary>
    /// SetupAPI device-interface record. cbSize holds the structure's own marshaled size.
    /// </summary>
    internal struct SP_DEVICE_INTERFACE_DATA
    {
        public int cbSize;
        public Guid interfaceClassGuid;
        public int flags;
        private UIntPtr reserved;
    }
}
