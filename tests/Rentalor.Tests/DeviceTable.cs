using System;
using System.IO;
using Rentalor.Common;
using Rentalor.Devices;
using Rentalor.Devices.ProductLookup;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rentalor.Tests
{
    /// <summary>
    /// Writes the stubs/win32 device table that a test runs on.
    /// </summary>
    internal static class DeviceTable
    {
        public const string MouseClass = "{4d36e96f-e325-11ce-bfc1-08002be10318}";
        public const string KeyboardClass = "{4d36e96b-e325-11ce-bfc1-08002be10318}";
        public const string HidClass = "{745a17a0-74d3-11d0-b6fe-00a0c9ba4f91}";
        public const string MouseInterface = "{378de44c-56ef-11d1-bc8c-00a0c91405dd}";
        public const string KeyboardInterface = "{884b96c3-56ef-11d1-bc8c-00a0c91405dd}";
        public const string PimouInterface = "{3d2b82a3-0aca-4e03-ae7b-5f93973ec3d1}";
        public const string PikbdInterface = "{61144799-8f14-4ee3-bd20-fcf0e7977c4c}";

        /// <summary>
        /// A HID device "hid\{id}"; hid is "VID PID product", or null for a path that can't be opened.
        /// </summary>
        public static string Hid(string id, string deviceClass, string deviceInterface, string hid, string manufacturer = "Microsoft")
        {
            var text = $"device hid\\{id}\nclass {deviceClass}\ndesc Description of {id}\nmfg {manufacturer}\nenum HID\n" +
                       $"hwid HID\\{id}&REV_0100\ninterface {deviceInterface} \\\\?\\hid#{id}#{deviceInterface}\n";
            return hid == null ? text : text + $"hid {hid}\n";
        }

        /// <summary>
        /// The child devnode through which the Rentalor driver exposes its interface for "hid\{id}".
        /// </summary>
        public static string Driver(string id, string driverInterface)
        {
            return $"device PI\\{id}\nclass {HidClass}\nparent HID\\{id}\ndesc Rentalor driver\nmfg Rentalor\nenum PI\n" +
                   $"hwid PI\\{id}\ninterface {driverInterface} \\\\?\\pi#{id}#{driverInterface}\n";
        }

        public static string Write(string text)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            Environment.SetEnvironmentVariable("RENTALOR_DEVICE_TABLE", path);
            return path;
        }

        public static DeviceEnumerator Enumerator()
        {
            return new DeviceEnumerator(new DeviceInfoFactory(new HidProductLookup(new UsbIdsTextReaderFactory()), new DevicePropertiesLookup()));
        }
    }
}
