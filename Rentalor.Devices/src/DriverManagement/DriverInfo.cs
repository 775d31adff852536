/*
 * Works out which INF driver file to use for a mouse or keyboard on the running machine.
 * BuildFromDeviceType turns three inputs into one path under the Driver folder: the processor
 * architecture gives an x64 or x86 folder, the Windows major.minor version gives an OS folder, and
 * the device type gives the file name. The constructor only stores a path it is given.
 */
using Rentalor.Devices.DriverManagement;
using System;
using System.Reflection;
using static System.FormattableString;

namespace Rentalor.Devices.DriverManagement
{
    public class DriverInfo
    {
        public DriverInfo(string infFilePath)
        {
            InfFilePath = infFilePath;
        }

        public string InfFilePath { get; private set; }

        /// <summary>
        /// Throws PlatformNotSupportedException for any architecture other than Amd64 or X86, and
        /// ArgumentException for DeviceType.Other. For example, Amd64 with OS version 6.1 and
        /// DeviceType.Mouse gives the full path of .\Driver\Win7\x64\pimou.inf. GetFullPath
        /// resolves it against the process's current directory.
        /// </summary>
        public static DriverInfo BuildFromDeviceType(DeviceType type)
        {
            var os = Environment.OSVersion;
            var driverOs = "";
            var driverArch = "";

            switch (PlatformInfo.ProcessorArchitecture)
            {
                case ProcessorArchitecture.Amd64:
                    driverArch = "x64";
                    break;
                case ProcessorArchitecture.X86:
                    driverArch = "x86";
                    break;
                case ProcessorArchitecture.IA64:
                default:
                    // Surface pro RT - ARM architecture
                    throw new PlatformNotSupportedException();
            }

            // Invariant formatting keeps the key as digits and a dot in any culture. Any version
            // not listed, including newer ones, falls through to Win10.
            switch (Invariant($"{os.Version.Major}.{os.Version.Minor}"))
            {
                case "6.0": // Vista or Server 2008
                    driverOs = "WinVista";
                    break;
                case "6.1": // Win7 or Server 2008 R2
                    driverOs = "Win7";
                    break;
                case "6.2": // Win8 or Server 2012
                    driverOs = "Win8";
                    break;
                case "6.3": // Win8.1 or Server 2012 R2
                    driverOs = "Win8.1";
                    break;
                case "6.4": // Win8.1 or Server 2012 R2
                    driverOs = "Win8.1";
                    break;
                case "10.0": // Win10 or Server 2016
                default:
                    driverOs = "Win10";
                    break;
            }

            // Starts as the mouse file, so a type outside the listed cases still gets pimou.inf.
            var fileName = "pimou.inf";
            switch (type)
            {
                case DeviceType.Mouse:
                    fileName = "pimou.inf";
                    break;
                case DeviceType.Keyboard:
                    fileName = "pikbd.inf";
                    break;
                case DeviceType.Other:
                    throw new ArgumentException("Only mouse and keyboard devices are supported.", nameof(type));
            }

            return new DriverInfo(System.IO.Path.GetFullPath(System.IO.Path.Combine(".\\Driver", driverOs, driverArch, fileName)));
        }
    }
}
