/*
 * A plain record of one input device as DeviceInfoFactory assembles it, plus two derived read-only
 * properties that are recomputed from the settable fields on every read.
 */
using NLog;
using Rentalor.Devices.ProductLookup;
using System;
using System.Linq;

namespace Rentalor.Devices
{
    using Native;

    public class DeviceInfo
    {
        public HidProductInfo ProductInfo { get; set; }
        public string HardwareId { get; set; }
        public DeviceType DeviceType { get; set; }
        public string DevicePath { get; set; }
        public string DriverInterfacePath { get; set; }
        public string ProductString { get; set; }
        public string DeviceInstanceId { get; set; }
        public string Manufacturer { get; set; }
        public string Enumerator { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Falls back in this order: the lookup's ProductName, then the HID product string, then
        /// the registry description. A lookup miss yields a ProductInfo whose ProductName is null,
        /// so the HID string is used in that case.
        /// </summary>
        public string FriendlyName => ProductInfo?.ProductName ?? ProductString ?? Description;
        /// <summary>
        /// Ordinal, case-sensitive match on the registry manufacturer; a null manufacturer counts
        /// as not a Rentalor device.
        /// </summary>
        public bool IsRentalorDevice => Manufacturer?.Contains("Rentalor") ?? false;
    }
}
