/*
 * Carries the outcome of one activation attempt, either deserialized from the server reply or
 * built locally when the reply is empty.
 */
namespace Rentalor.UI.Activation
{
    public class ActivationResult
    {
        public bool Succeeded { get; set; }

        public string SignedMachineId { get; set; }

        public string LicenseEdition { get; set; }

        public string Error { get; set; }
    }
}
