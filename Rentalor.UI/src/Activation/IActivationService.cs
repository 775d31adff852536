using System.Threading;
using System.Threading.Tasks;

namespace Rentalor.UI.Activation
{
    /// <summary>
    /// Activates this installation with a product key and tells whether it is activated.
    /// </summary>
    public interface IActivationService
    {
        Task<ActivationResult> TryActivateAsync(string productKey, CancellationToken cancellationToken);

        bool IsLocallyActivated();

        string GenerateOfflineActivationRequestString();
    }
}
