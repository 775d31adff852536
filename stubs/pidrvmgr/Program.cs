/*
 * Stand-in for the Rentalor driver tool, Driver\pidrvmgr64.exe and Driver\Legacy\pidrvmgr64.exe: a
 * device driver's installer that this code does not hold. It installs nothing; it binds and unbinds
 * the Rentalor driver in the stubs/win32 device table that RENTALOR_DEVICE_TABLE names.
 *   pidrvmgr64 --o LOG install INF ID   binds the driver of INF (pimou.inf or pikbd.inf) to the device
 *   pidrvmgr64 --o LOG remove ID        removes that binding
 * ID is the device's instance id; the Legacy tool takes its hardware id as well. A bound device's
 * manufacturer becomes Rentalor (the old one kept as "oldmfg" for the removal), and a child devnode
 * exposes the Rentalor mouse or keyboard interface. It writes what it did to LOG and exits 0, or
 * exits non-zero with the reason in LOG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rentalor.Stubs.DriverTool
{
    public static class Program
    {
        private const string SystemClass = "{4d36e97d-e325-11ce-bfc1-08002be10318}";

        private static readonly Dictionary<string, string> DriverInterfaces = new Dictionary<string, string>
        {
            ["pimou.inf"] = "{3d2b82a3-0aca-4e03-ae7b-5f93973ec3d1}",
            ["pikbd.inf"] = "{61144799-8f14-4ee3-bd20-fcf0e7977c4c}",
        };

        public static int Main(string[] args)
        {
            if (args.Length < 4 || args[0] != "--o")
            {
                Console.Error.WriteLine("usage: pidrvmgr64 --o LOG install INF ID | --o LOG remove ID");
                return 1;
            }

            string message;
            var exitCode = 0;
            try
            {
                message = Run(args.Skip(2).ToArray());
            }
            catch (Exception e) when (e is InvalidOperationException || e is IOException)
            {
                message = e.Message;
                exitCode = 2;
            }
            File.WriteAllText(args[1], message + Environment.NewLine);
            return exitCode;
        }

        private static string Run(string[] command)
        {
            var tablePath = Environment.GetEnvironmentVariable("RENTALOR_DEVICE_TABLE") ?? throw new InvalidOperationException("RENTALOR_DEVICE_TABLE names no device table.");
            var table = File.ReadAllLines(tablePath).ToList();
            string result;

            if (command[0] == "install" && command.Length == 3)
            {
                result = Install(table, command[1], command[2]);
            }
            else if (command[0] == "remove" && command.Length == 2)
            {
                result = Remove(table, command[1]);
            }
            else
            {
                throw new InvalidOperationException("Unknown command: " + string.Join(" ", command));
            }

            File.WriteAllLines(tablePath, table);
            return result;
        }

        private static string Install(List<string> table, string infPath, string id)
        {
            string driverInterface;
            if (!File.Exists(infPath))
            {
                throw new InvalidOperationException($"The driver file {infPath} does not exist.");
            }
            if (!DriverInterfaces.TryGetValue(Path.GetFileName(infPath).ToLowerInvariant(), out driverInterface))
            {
                throw new InvalidOperationException($"{infPath} is not a Rentalor driver.");
            }

            var device = FindDevice(table, id);
            var instanceId = Value(table[device], "device");
            if (FindBinding(table, instanceId) >= 0)
            {
                return $"The Rentalor driver is already installed on {instanceId}.";
            }

            var manufacturer = IndexOfKey(table, device, "mfg");
            if (manufacturer >= 0)
            {
                table[manufacturer] = "oldmfg " + Value(table[manufacturer], "mfg");
            }
            table.Insert(device + 1, "mfg Rentalor");

            var driver = Path.GetFileNameWithoutExtension(infPath).ToUpperInvariant();
            var childId = driver + "\\" + instanceId.Replace('\\', '#');
            table.AddRange(new[]
            {
                "",
                "device " + childId,
                "class " + SystemClass,
                "parent " + instanceId,
                "desc Rentalor " + driver,
                "mfg Rentalor",
                "enum " + driver,
                "hwid " + childId,
                $"interface {driverInterface} \\\\?\\{childId.Replace('\\', '#').ToLowerInvariant()}#{driverInterface}",
            });
            return $"Installed {infPath} on {instanceId}.";
        }

        private static string Remove(List<string> table, string id)
        {
            var instanceId = Value(table[FindDevice(table, id)], "device");
            var binding = FindBinding(table, instanceId);
            if (binding < 0)
            {
                throw new InvalidOperationException($"The Rentalor driver is not installed on {instanceId}.");
            }
            table.RemoveRange(binding, EndOfDevice(table, binding) - binding);

            var device = FindDevice(table, instanceId);
            var oldManufacturer = IndexOfKey(table, device, "oldmfg");
            if (oldManufacturer >= 0)
            {
                table[IndexOfKey(table, device, "mfg")] = "mfg " + Value(table[oldManufacturer], "oldmfg");
                table.RemoveAt(oldManufacturer);
            }
            return $"Removed the Rentalor driver from {instanceId}.";
        }

        /// <summary>
        /// The line that starts the device of that instance id, or for the Legacy tool of that
        /// hardware id.
        /// </summary>
        private static int FindDevice(List<string> table, string id)
        {
            var legacy = Path.GetFileName(Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/'))) == "Legacy";
            for (var i = 0; i < table.Count; i++)
            {
                if (table[i].StartsWith("device ") && (Is(table[i], "device", id) || (legacy && Is(table, i, "hwid", id))))
                {
                    return i;
                }
            }
            throw new InvalidOperationException($"No device has the id {id}.");
        }

        private static int FindBinding(List<string> table, string instanceId)
        {
            for (var i = 0; i < table.Count; i++)
            {
                var id = table[i].StartsWith("device ") ? Value(table[i], "device") : "";
                if ((id.StartsWith("PIMOU\\") || id.StartsWith("PIKBD\\")) && Is(table, i, "parent", instanceId))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool Is(List<string> table, int device, string key, string value)
        {
            var line = IndexOfKey(table, device, key);
            return line >= 0 && Is(table[line], key, value);
        }

        private static bool Is(string line, string key, string value)
        {
            return string.Equals(Value(line, key), value, StringComparison.OrdinalIgnoreCase);
        }

        private static int IndexOfKey(List<string> table, int device, string key)
        {
            for (int i = device + 1, end = EndOfDevice(table, device); i < end; i++)
            {
                if (table[i].StartsWith(key + " "))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int EndOfDevice(List<string> table, int device)
        {
            var end = device + 1;
            while (end < table.Count && !table[end].StartsWith("device "))
            {
                end++;
            }
            return end;
        }

        private static string Value(string line, string key)
        {
            return line.Substring(key.Length + 1);
        }
    }
}
