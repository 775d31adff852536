/*
 * String registry values for one device; each stays null when the device lacks that property or
 * the device cannot be enumerated.
 */
namespace Rentalor.Devices.ProductLookup
{
    public class DeviceRegistryProperties
    {
        public string DeviceDescription { get; set; }
        public string Manufacturer { get; set; }
        public string Enumerator { get; set; }
        public string ClassGuid { get; set; }
        public string Class { get; set; }
        public string HardwareId { get; set; }
    }
}
