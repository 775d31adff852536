/*
 * Plain property holders for a device's vendor and product ids, its enumerator and its paths; they
 * carry values only and make no native calls.
 */
using System;
using static Rentalor.Devices.Native.NativeConst;

namespace Rentalor.Devices.Native
{
    public class DeviceNameInfo
    {
        public UInt16 VendorId { get; set; }
        public UInt16 ProductId { get; set; }
        public string Enumerator { get; set; }
        public string DeviceInstancePath { get; set; }
    }

    public class DeviceInterfaceDetailData
    {
        public string DevicePath { get; set; }
        public string Enumerator { get; set; }

    }
}
