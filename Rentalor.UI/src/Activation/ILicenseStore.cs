namespace Rentalor.UI.Activation
{
    /// <summary>
    /// Keeps this installation's product licence.
    /// </summary>
    public interface ILicenseStore
    {
        ProductLicense Retrieve();

        void Put(ProductLicense license);

        void Destroy();
    }
}
