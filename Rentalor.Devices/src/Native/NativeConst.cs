/*
 * Numeric constants that this library passes to, or compares with results from, the Windows
 * SetupDi, configuration manager and system info calls.
 */
using System;
using static Rentalor.Devices.Native.DeviceGuids;

namespace Rentalor.Devices.Native
{
    public static class NativeConst
    {
        /// <summary>
        /// Passed as the buffer size argument of SetupDiGetDeviceInterfaceDetail.
        /// </summary>
        public const UInt32 DevicePathMaxLength = 256;

        public const Int32 MAX_DEV_LEN = 1000;

        /// <summary>
        /// SetupDiGetClassDevs returns this all-ones pointer on failure, so callers compare against
        /// it rather than against IntPtr.Zero.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// The DIGCF values are separate bits that callers OR together; for example, DIGCF_PRESENT
        /// | DIGCF_DEVICEINTERFACE gives 18.
        /// </summary>
        public const int DIGCF_ALLCLASSES = 4;
        public const int DIGCF_PRESENT = 2;
        public const int DIGCF_DEVICEINTERFACE = 16;

        public const int SPDRP_DEVICEDESC = 0;
        public const int SPDRP_MFG = 11;
        public const int SPDRP_CLASS = 7;
        public const int SPDRP_HARDWAREID = 1;

        public const int RIDI_DEVICENAME = 0x20000007;

        public const long ERROR_IN_WOW64 = 0xE0000235;

        public const int ERROR_INSUFFICIENT_BUFFER = 122;

        public const int ERROR_INVALID_DATA = 13;

        public const int RIM_TYPEHID = 2;
        public const int RIM_TYPEKEYBOARD = 1;
        public const int RIM_TYPEMOUSE = 0;

        public const int CR_SUCCESS = 0;
        public const int ERROR_NO_MORE_ITEMS = 259;

        public const int PROCESSOR_ARCHITECTURE_AMD64 = 9;

        public const int PROCESSOR_ARCHITECTURE_IA64 = 6;

        public const int PROCESSOR_ARCHITECTURE_INTEL = 0;

        public const Int32 MAX_DEVICE_ID_LEN = 200;
    }
}
