/*
 * Bit flags with the names of the SetupAPI DIGCF values. Combine them with | to form a single uint
 * argument.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Rentalor.Devices.Native
{
    [Flags]
    public enum DiGetClassFlags : uint
    {
        DIGCF_DEFAULT = 0x00000001,
        DIGCF_PRESENT = 0x00000002,
        DIGCF_ALLCLASSES = 0x00000004,
        DIGCF_PROFILE = 0x00000008,
        DIGCF_DEVICEINTERFACE = 0x00000010,
    }
}
