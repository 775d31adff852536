/*
 * A vendor and product id pair from a HID query, fixed at construction because both setters are
 * private.
 */
using Rentalor.Devices.Native;
using System;

namespace Rentalor.Devices.ProductLookup
{
    public class HidAttributes
    {
        public HidAttributes(UInt16 vendorId, UInt16 productId)
        {
            VendorId = vendorId;
            ProductId = productId;
        }

        public UInt16 VendorId { get; private set; }
        public UInt16 ProductId { get; private set; }
    }
}
