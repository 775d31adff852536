/*
 * Managed form of the HID attributes record: vendor, product and version numbers.
 */
namespace Rentalor.Devices.Native
{
    internal struct HIDD_ATTRIBUTES
    {
        public uint Size;
        public ushort VendorID;
        public ushort ProductID;
        public ushort VersionNumber;
    }
}
