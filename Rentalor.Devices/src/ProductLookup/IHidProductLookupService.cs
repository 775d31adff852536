namespace Rentalor.Devices.ProductLookup
{
    /// <summary>
    /// Looks up product details from a USB vendor and product ID pair.
    /// </summary>
    public interface IHidProductLookupService
    {
        HidProductInfo QueryProductInfo(ushort vendorId, ushort productId);
    }
}
