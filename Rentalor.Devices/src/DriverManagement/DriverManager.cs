/*
 * Installs or removes a device driver by running an external driver tool as a hidden child process
 * and collecting what it reports. Each call creates a fresh temp log file and passes it with --o.
 * It then starts the tool through the injected IProcessFactory and blocks until the tool exits.
 * Finally it fills a DriverTaskResult with the arguments, the exit code and the log text. Tool
 * paths are relative to the current directory, and the 32- or 64-bit tool is chosen by whether the
 * operating system is 64-bit.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.IO;
using static System.FormattableString;
namespace Rentalor.Devices.DriverManagement
{
    public class DriverManager : IDriverManager
    {
        public DriverManager(IProcessFactory processFactory)
        {
            this.ProcessFactory = processFactory;
        }
        public IProcessFactory ProcessFactory { get; set; }
        public DriverTaskResult InstallDriver(DeviceInfo device, DriverInfo driver, bool forceUseLegacy)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (driver == null)
            {
                throw new ArgumentNullException(nameof(driver));
            }

            // GetTempFileName creates an empty file and returns its path. The tool writes into
            // that file, and the path goes back to the caller in the result; it is not deleted
            // here.
            var tempLogFile = Path.GetTempFileName();
            var processStartInfo = new ProcessStartInfo();
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.UseShellExecute = true;
            // Keyboards, and any install with forceUseLegacy, use the tool in the Legacy folder
            // and name the device by HardwareId. All other devices use the main tool and
            // DeviceInstanceId. The non-short-circuit | evaluates both operands, which gives the
            // same result as || here.
            if (device.DeviceType == DeviceType.Keyboard | forceUseLegacy)
            {
                processStartInfo.FileName = Environment.Is64BitOperatingSystem ? @".\Driver\Legacy\pidrvmgr64.exe" : @".\Driver\Legacy\pidrvmgr32.exe";
                processStartInfo.Arguments = Invariant($"--o \"{EscapeArgument(tempLogFile)}\" install \"{EscapeArgument(driver.InfFilePath)}\" \"{EscapeArgument(device.HardwareId)}\"");
            }
            else
            {
                processStartInfo.FileName = Environment.Is64BitOperatingSystem ? @".\Driver\pidrvmgr64.exe" : @".\Driver\pidrvmgr32.exe";
                processStartInfo.Arguments = Invariant($"--o \"{EscapeArgument(tempLogFile)}\" install \"{EscapeArgument(driver.InfFilePath)}\" \"{EscapeArgument(device.DeviceInstanceId)}\"");
            }


            // Arguments are recorded exactly as sent, so the command can be reproduced. ExitCode
            // keeps its -1 default until it is set after the process exits.
            var result = new DriverTaskResult();
            result.ProcessLogFilePath = tempLogFile;
            result.StartArguments = processStartInfo.Arguments;

            var process = ProcessFactory.Create();
            process.StartInfo = processStartInfo;
            process.Start();
            // Waits with no timeout, so a tool that never exits blocks this call.
            process.WaitForExit();

            result.ExitCode = process.ExitCode;
            // A missing or unreadable log does not throw. The error message becomes LogText, so
            // the exit code still reaches the caller.
            try
            {
                result.LogText = File.ReadAllText(tempLogFile);
            }
            catch (Exception ex)
            {
                result.LogText = "Couldn't read log file: " + ex.Message;
            }
            return result;
        }

        public DriverTaskResult InstallDriver(DeviceInfo device, DriverInfo driver)
        {
           return InstallDriver(device, driver, false);
        }

        public DriverTaskResult ResetDriver(DeviceInfo device, bool forceUseLegacy)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            var tempLogFile = Path.GetTempFileName();
            var processStartInfo = new ProcessStartInfo();
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.UseShellExecute = true;
            processStartInfo.FileName = Environment.Is64BitOperatingSystem ? @".\Driver\pidrvmgr64.exe" : @".\Driver\pidrvmgr32.exe";
            
            // Removal passes DeviceInstanceId to both the legacy and the main tool, unlike
            // install.
            if (forceUseLegacy)
                processStartInfo.FileName = Environment.Is64BitOperatingSystem ? @".\Driver\Legacy\pidrvmgr64.exe" : @".\Driver\Legacy\pidrvmgr32.exe";
            else
                processStartInfo.FileName = Environment.Is64BitOperatingSystem ? @".\Driver\pidrvmgr64.exe" : @".\Driver\pidrvmgr32.exe";
            
            processStartInfo.Arguments = Invariant($"--o \"{EscapeArgument(tempLogFile)}\" remove \"{EscapeArgument(device.DeviceInstanceId)}\"");

            var result = new DriverTaskResult();
            result.ProcessLogFilePath = tempLogFile;
            result.StartArguments = processStartInfo.Arguments;

            var process = ProcessFactory.Create();
            process.StartInfo = processStartInfo;
            process.Start();
            process.WaitForExit();

            result.ExitCode = process.ExitCode;
            try
            {
                result.LogText = File.ReadAllText(tempLogFile);
            }
            catch (Exception ex)
            {
                result.LogText = "Couldn't read log file: " + ex.Message;
            }
            return result;
        }

        public DriverTaskResult ResetDriver(DeviceInfo device)
        {
           return ResetDriver(device, false);
        }

        /// <summary>
        /// Escapes a value that will sit inside double quotes on a Windows command line. Any
        /// backslashes before a quote are doubled and the quote gets its own backslash: say "hi"
        /// becomes say \"hi\", and a\"b becomes a\\\"b. Trailing backslashes are doubled so they do
        /// not escape the closing quote: C:\dir\ becomes C:\dir\\. Null and empty values come back
        /// unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(value, @"(\\+)$", @"$1$1");
        }
    }
}
