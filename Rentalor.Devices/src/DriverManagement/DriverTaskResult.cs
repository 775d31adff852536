/*
 * Outcome of one driver tool run: log path, arguments sent, log text and exit code. ExitCode reads
 * -1 until it is set.
 */
namespace Rentalor.Devices.DriverManagement
{
    public class DriverTaskResult
    {
        public string ProcessLogFilePath { get; set; }
        public string StartArguments { get; set; }
        public string LogText { get; set; }
        public int ExitCode { get; set; } = -1;
    }
}
