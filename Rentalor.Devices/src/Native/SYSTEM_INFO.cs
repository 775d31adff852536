/*
 * Managed form of the native system-information record. Sequential layout keeps the fields in
 * declaration order. The three IntPtr fields are pointer-sized, so the total size differs between
 * 32- and 64-bit processes. Those private fields keep the later fields at their correct offsets.
 */
using System;
using System.Runtime.InteropServices;

namespace Rentalor.Devices.Native
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEM_INFO
    {
        public short wProcessorArchitecture;
        public short wReserved;
        public int dwPageSize;
        IntPtr lpMinimumApplicationAddress;
        IntPtr lpMaximumApplicationAddress;
        IntPtr dwActiveProcessorMask;
        public int dwNumberOfProcessors;
        public int dwProcessorType;
        public int dwAllocationGranularity;
        public short wProcessorLevel;
        public short wProcessorRevision;
    }
}
