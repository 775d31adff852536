/*
 * Local record of a successful activation, written and read as JSON by the license store.
 */
using System;

namespace Rentalor.UI.Activation
{
    public class ProductLicense
    {
        public string MachineId { get; set; }

        public string Signature { get; set; }

        public DateTime ActivationTime { get; set; }

        public string ObfuscatedProductKey { get; set; }
    }
}
