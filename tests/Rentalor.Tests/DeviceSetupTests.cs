/*
 * Runs the DeviceSetup program in-process with scripted console input against a two-device table,
 * and checks that the listing, the install, an unknown number and the reset appear in that order.
 */
using System;
using System.IO;
using Xunit;
using static Rentalor.Tests.DeviceTable;

namespace Rentalor.Tests
{
    public class DeviceSetupTests
    {
        [Fact]
        public void ListsInstallsAndResetsTheRentalorDriver()
        {
            Write(Hid("vid_046d&pid_c077\\1", MouseClass, MouseInterface, "046D C077") +
                  Hid("vid_045e&pid_0750\\1", KeyboardClass, KeyboardInterface, "045E 0750"));
            // The relative .\Driver tool paths resolve against the current directory, so it is set
            // to the test's output folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // Input: install on device 1, ask for device 9, which doesn't exist, reset device 1,
            // then an empty line to end.
            var output = RunDeviceSetup("1\n9\nr1\n\n");

            var mouse = "  1. Mouse\n";
            var rentalorMouse = "  1. Mouse (Rentalor)\n";
            var expected = "Mice\n" + mouse + "Keyboards\n  2. Wired Keyboard 600\n";
            Assert.StartsWith(expected, output);
            var installed = output.IndexOf("Exit code: 0\nInstalled ", StringComparison.Ordinal);
            var marked = output.IndexOf(rentalorMouse, StringComparison.Ordinal);
            var noDevice = output.IndexOf("No device has the number '9'.", StringComparison.Ordinal);
            var reset = output.IndexOf("Exit code: 0\nRemoved the Rentalor driver", StringComparison.Ordinal);
            // The positions must rise in this order; the full output is the failure message.
            Assert.True(0 < installed && installed < marked && marked < noDevice && noDevice < reset, output);
            // After the reset the listing is printed again as at the start, after a blank line,
            // followed by the prompt.
            Assert.EndsWith(expected.Replace("Mice\n", "\nMice\n") + "Enter a number to install the Rentalor driver, r and a number to reset the device's own driver, or an empty line to end.\n", output);
        }

        private static string RunDeviceSetup(string input)
        {
            var output = new StringWriter { NewLine = "\n" };
            // Restored in finally so later tests keep the real console even if Main throws.
            var (oldIn, oldOut) = (Console.In, Console.Out);
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                Rentalor.DeviceSetup.Program.Main(new[] { "--disableTelemetry" });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }
    }
}
