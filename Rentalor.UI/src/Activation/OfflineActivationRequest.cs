/*
 * Plain data for an offline activation request, filled in and serialized to JSON by
 * RestActivationService.
 */
namespace Rentalor.UI.Activation
{
    public class OfflineActivationRequest
    {
        public string MachineId { get; set; }

        public string MachineName { get; set; }

        public string Timestamp { get; set; }

        public string Verification { get; set; }
    }
}
