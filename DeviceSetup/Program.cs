using System;
using System.Collections.Generic;
using System.Linq;
using Rentalor.Common;
using Rentalor.Common.Extensions;
using Rentalor.Devices;
using Rentalor.Devices.DriverManagement;
using Rentalor.Devices.ProductLookup;

namespace Rentalor.DeviceSetup
{
    /// <summary>
    /// Lists the PC's HID mice and keyboards, and installs or resets the Rentalor driver on one of
    /// them. It alters the driver database, so on Windows it runs elevated, from the folder that
    /// holds Driver\. It sends no telemetry, so --disableTelemetry changes nothing.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var enumerator = new DeviceEnumerator(new DeviceInfoFactory(new HidProductLookup(new UsbIdsTextReaderFactory()), new DevicePropertiesLookup()));
            var driverManager = new DriverManager(new SystemProcessFactory());

            while (true)
            {
                var devices = ListDevices(enumerator);
                Console.WriteLine("Enter a number to install the Rentalor driver, r and a number to reset the device's own driver, or an empty line to end.");

                DeviceInfo device = null;
                while (device == null)
                {
                    var line = Console.ReadLine()?.Trim();
                    if (string.IsNullOrEmpty(line))
                    {
                        return;
                    }

                    var reset = line.StartsWith("r", StringComparison.OrdinalIgnoreCase);
                    int number;
                    if (int.TryParse(reset ? line.Substring(1) : line, out number) && number >= 1 && number <= devices.Count)
                    {
                        device = devices[number - 1];
                        var result = reset
                            ? driverManager.ResetDriver(device)
                            : driverManager.InstallDriver(device, DriverInfo.BuildFromDeviceType(device.DeviceType));
                        Console.WriteLine($"Exit code: {result.ExitCode}");
                        Console.WriteLine(result.LogText);
                    }
                    else
                    {
                        Console.WriteLine($"No device has the number '{line}'.");
                    }
                }
            }
        }

        /// <summary>
        /// Prints the devices numbered from 1, grouped under their type's description.
        /// </summary>
        private static List<DeviceInfo> ListDevices(IDeviceEnumerator enumerator)
        {
            var devices = new List<DeviceInfo>();
            foreach (var group in enumerator.EnumerateAllDevices().GroupBy(d => d.DeviceType).OrderBy(g => g.Key))
            {
                Console.WriteLine(group.Key.GetDescription());
                foreach (var device in group)
                {
                    devices.Add(device);
                    Console.WriteLine($"  {devices.Count}. {device.FriendlyName}{(device.IsRentalorDevice ? " (Rentalor)" : "")}");
                }
            }
            return devices;
        }
    }
}
