/*
 * Trial and activation state for this machine, as returned by the trials endpoint or filled in as
 * a local error fallback.
 */
using System;

namespace Rentalor.UI.Activation
{
    public class TrialStatus
    {
        public bool IsExpired { get; set; }

        public bool IsActivated { get; set; }

        public DateTime TrialExpiryDate { get; set; }

        public string Error { get; set; }
    }
}
