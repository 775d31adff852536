/*
 * Checks DriverManager's choice of tool, its arguments and its results with RecordingProcess in
 * place of a real process, and checks DriverInfo's choice of INF from the architecture in a device
 * table. RecordingProcess is its own factory, so whatever the manager creates is this same object,
 * and its StartInfo shows the latest start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Rentalor.Devices;
using Rentalor.Devices.DriverManagement;
using Xunit;

namespace Rentalor.Tests
{
    public class DriverManagerTests
    {
        /// <summary>
        /// Instance id and hardware id differ, so the arguments show which one the manager passed.
        /// </summary>
        private static readonly DeviceInfo Mouse = new DeviceInfo { DeviceType = DeviceType.Mouse, DeviceInstanceId = "HID\\VID_1\\1", HardwareId = "HID\\VID_1&REV" };
        private static readonly DeviceInfo Keyboard = new DeviceInfo { DeviceType = DeviceType.Keyboard, DeviceInstanceId = "HID\\VID_2\\1", HardwareId = "HID\\VID_2&REV" };

        [Fact]
        public void MiceTakeTheToolWithTheInstanceIdAndKeyboardsTheLegacyToolWithTheHardwareId()
        {
            var process = new RecordingProcess();
            var manager = new DriverManager(process);
            var driver = new DriverInfo("C:\\Driver\\pimou.inf");

            // Mice use .\Driver\pidrvmgr64.exe with the instance id and keyboards the Legacy tool
            // with the hardware id; passing true sends a mouse to the Legacy tool too.
            var mouse = manager.InstallDriver(Mouse, driver);
            Assert.Equal(@".\Driver\pidrvmgr64.exe", process.StartInfo.FileName);
            Assert.Equal($"--o \"{mouse.ProcessLogFilePath}\" install \"C:\\Driver\\pimou.inf\" \"HID\\VID_1\\1\"", mouse.StartArguments);

            var keyboard = manager.InstallDriver(Keyboard, driver);
            Assert.Equal(@".\Driver\Legacy\pidrvmgr64.exe", process.StartInfo.FileName);
            Assert.EndsWith("install \"C:\\Driver\\pimou.inf\" \"HID\\VID_2&REV\"", keyboard.StartArguments);

            manager.InstallDriver(Mouse, driver, true);
            Assert.Equal(@".\Driver\Legacy\pidrvmgr64.exe", process.StartInfo.FileName);
            Assert.EndsWith("\"HID\\VID_1&REV\"", process.StartInfo.Arguments);

            // A reset takes the plain tool with the instance id even for a keyboard, unless true
            // is passed.
            var reset = manager.ResetDriver(Keyboard);
            Assert.Equal(@".\Driver\pidrvmgr64.exe", process.StartInfo.FileName);
            Assert.EndsWith(" remove \"HID\\VID_2\\1\"", reset.StartArguments);
            manager.ResetDriver(Keyboard, true);
            Assert.Equal(@".\Driver\Legacy\pidrvmgr64.exe", process.StartInfo.FileName);
        }

        [Fact]
        public void QuotesAndTrailingBackslashesAreEscaped()
        {
            var result = new DriverManager(new RecordingProcess()).InstallDriver(Mouse, new DriverInfo("C:\\a\\\"b\\dir\\\\"));

            // Traced: the input C:\a\"b\dir\\ becomes "C:\a\\\"b\dir\\\\". A backslash run before
            // a quote is doubled and the quote escaped, the trailing run is doubled before the
            // closing quote, and the backslash before a is left alone.
            Assert.Contains(" install \"C:\\a\\\\\\\"b\\dir\\\\\\\\\" ", result.StartArguments);
        }

        [Fact]
        public void TheExitCodeAndLogAreKeptAndAnUnreadableLogIsSaid()
        {
            // The exit code and log text come straight back in the result.
            var process = new RecordingProcess { ExitCode = 3, Log = "failed: no such device" };

            var result = new DriverManager(process).ResetDriver(Mouse);
            Assert.Equal(3, result.ExitCode);
            Assert.Equal("failed: no such device", result.LogText);

            // A null Log makes Start delete the log file, so reading it fails and LogText is
            // expected to say so.
            process.Log = null;
            Assert.StartsWith("Couldn't read log file: ", new DriverManager(process).InstallDriver(Mouse, new DriverInfo("x.inf")).LogText);
        }

        [Fact]
        public void NullDeviceOrDriverThrows()
        {
            var manager = new DriverManager(new RecordingProcess());

            Assert.Throws<ArgumentNullException>(() => manager.InstallDriver(null, new DriverInfo("x.inf")));
            Assert.Throws<ArgumentNullException>(() => manager.InstallDriver(Mouse, null));
            Assert.Throws<ArgumentNullException>(() => manager.ResetDriver(null));
        }

        [Fact]
        public void DriverInfoPicksTheInfForTheTypeAndArchitecture()
        {
            // arch 9 selects the x64 folder and arch 0 x86, while arch 6 throws
            // PlatformNotSupportedException.
            DeviceTable.Write("arch 9\n");
            Assert.EndsWith(Path.Combine("x64", "pimou.inf"), DriverInfo.BuildFromDeviceType(DeviceType.Mouse).InfFilePath);
            Assert.EndsWith(Path.Combine("x64", "pikbd.inf"), DriverInfo.BuildFromDeviceType(DeviceType.Keyboard).InfFilePath);
            Assert.Throws<ArgumentException>(() => DriverInfo.BuildFromDeviceType(DeviceType.Other));

            DeviceTable.Write("arch 0\n");
            Assert.EndsWith(Path.Combine("x86", "pimou.inf"), DriverInfo.BuildFromDeviceType(DeviceType.Mouse).InfFilePath);

            DeviceTable.Write("arch 6\n");
            Assert.Throws<PlatformNotSupportedException>(() => DriverInfo.BuildFromDeviceType(DeviceType.Mouse));
        }

        /// <summary>
        /// A process that records how it was started and writes Log to the log file it is given
        /// (or deletes that file when Log is null).
        /// </summary>
        private class RecordingProcess : IProcessFactory, IProcess
        {
            public ProcessStartInfo StartInfo { get; set; }
            public int ExitCode { get; set; }
            public string Log { get; set; } = "";

            public IProcess Create() => this;

            public bool Start()
            {
                // The lazy group takes the text between the quotes after --o, which works as long
                // as the log path itself has no quote.
                var logPath = Regex.Match(StartInfo.Arguments, "--o \"(.*?)\" ").Groups[1].Value;
                if (Log == null)
                {
                    File.Delete(logPath);
                }
                else
                {
                    File.WriteAllText(logPath, Log);
                }
                // Nothing runs and WaitForExit returns at once, so the log file is already in
                // place when the manager goes on.
                return true;
            }

            public void WaitForExit()
            {
            }
        }
    }
}
