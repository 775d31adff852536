/*
 * Vendor and product ids with their names; a lookup miss returns one whose names are null.
 */
namespace Rentalor.Devices.ProductLookup
{
    public class HidProductInfo
    {
        public string VendorName { get; set; }

        public string ProductName { get; set; }

        public ushort VendorId { get; set; }

        public ushort ProductId { get; set; }
    }

}
