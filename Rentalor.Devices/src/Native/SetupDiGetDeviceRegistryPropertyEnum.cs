namespace Rentalor.Devices.Native
{
    /// <summary>
    /// The SPDRP_ registry properties that are read.
    /// </summary>
    public enum SetupDiGetDeviceRegistryPropertyEnum : uint
    {
        SPDRP_DEVICEDESC = 0x00000000,
        SPDRP_HARDWAREID = 0x00000001,
        SPDRP_CLASS = 0x00000007,
        SPDRP_CLASSGUID = 0x00000008,
        SPDRP_MFG = 0x0000000B,
        SPDRP_ENUMERATOR_NAME = 0x00000016,
    }
}
