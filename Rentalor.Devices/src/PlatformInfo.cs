/*
 * Reports the machine's processor architecture by calling GetNativeSystemInfo on every read, which
 * gives the native architecture even for a 32-bit process on 64-bit Windows; the raw code is
 * mapped to System.Reflection.ProcessorArchitecture.
 */
using Rentalor.Devices.Native;
using System.Reflection;

namespace Rentalor.Devices
{
    public static class PlatformInfo
    {
        public static ProcessorArchitecture ProcessorArchitecture
        {
            get
            {
                SYSTEM_INFO systemInfo = new SYSTEM_INFO();
                NativeMethods.GetNativeSystemInfo(ref systemInfo);
                switch (systemInfo.wProcessorArchitecture)
                {
                    case NativeConst.PROCESSOR_ARCHITECTURE_INTEL:
                        return ProcessorArchitecture.X86;
                    case NativeConst.PROCESSOR_ARCHITECTURE_AMD64:
                        return ProcessorArchitecture.Amd64;
                    case NativeConst.PROCESSOR_ARCHITECTURE_IA64:
                        return ProcessorArchitecture.IA64;
                    // Any code without a case here maps to None.
                    default:
                        return ProcessorArchitecture.None;
                }
            }
        }
    }
}
