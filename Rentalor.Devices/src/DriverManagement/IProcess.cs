/*
 * Minimal wrapper over a child process so tests can replace it.
 */
using System.Diagnostics;

namespace Rentalor.Devices.DriverManagement
{
    public interface IProcess
    {
        ProcessStartInfo StartInfo { get; set; }
        int ExitCode { get; }
        bool Start();
        void WaitForExit();
    }
}
