/*
 * Checks what DeviceEnumerator and PlatformInfo read from a device table that DeviceTable.Write
 * puts in a new temporary file named by RENTALOR_DEVICE_TABLE. Each test writes its own table
 * before building anything, so only the entries listed in that test are seen.
 */
using System;
using System.Linq;
using System.Reflection;
using Rentalor.Devices;
using Xunit;
using static Rentalor.Tests.DeviceTable;

namespace Rentalor.Tests
{
    public class DeviceEnumeratorTests
    {
        [Fact]
        public void AllDevicesAreTheHidMiceAndKeyboardsWithTheirNames()
        {
            // Of these six entries, the 0003 one has the HID class rather than a mouse or keyboard
            // class and the 0004 one has no hid line; the expected list keeps the other four in
            // table order.
            Write(Hid("vid_046d&pid_c077\\1", MouseClass, MouseInterface, "046D C077 USB Optical Mouse") +
                  Hid("vid_1234&pid_0001\\1", MouseClass, MouseInterface, "1234 0001 Gaming Mouse", "Rentalor") +
                  Hid("vid_1234&pid_0002\\1", KeyboardClass, KeyboardInterface, "1234 0002") +
                  Hid("vid_1234&pid_0003\\1", HidClass, MouseInterface, "1234 0003 Consumer Control") +
                  Hid("vid_1234&pid_0004\\1", MouseClass, MouseInterface, null) +
                  Hid("vid_1234&pid_0005\\1", MouseClass, MouseInterface, "1234 0005 Maker Unknown", null));

            var devices = Enumerator().EnumerateAllDevices().ToList();

            // A product after VID and PID becomes the name, as with Gaming Mouse; the 0002 entry
            // has none and falls back to its desc line.
            Assert.Equal(new[] { "Mouse", "Gaming Mouse", "Description of vid_1234&pid_0002\\1", "Maker Unknown" }, devices.Select(d => d.FriendlyName));
            Assert.Equal(new[] { DeviceType.Mouse, DeviceType.Mouse, DeviceType.Keyboard, DeviceType.Mouse }, devices.Select(d => d.DeviceType).ToArray());
            Assert.Equal(new[] { false, true, false, false }, devices.Select(d => d.IsRentalorDevice));
            // A null manufacturer writes "mfg " with nothing after it, which is expected to read
            // back as null.
            Assert.Null(devices[3].Manufacturer);
            Assert.Equal("HID", devices[3].Enumerator);
            // Instance id and device path come back upper-cased, interface GUID included, while
            // the hardware id keeps the case of its hwid line.
            Assert.Equal("HID\\VID_046D&PID_C077\\1", devices[0].DeviceInstanceId);
            Assert.Equal("\\\\?\\HID#VID_046D&PID_C077\\1#" + MouseInterface.ToUpperInvariant(), devices[0].DevicePath);
            Assert.Equal("HID\\vid_046d&pid_c077\\1&REV_0100", devices[0].HardwareId);
        }

        [Fact]
        public void RentalorDevicesAreFoundThroughTheDriverInterfaces()
        {
            // The first mouse has no driver child; the other two carry mfg Rentalor and a PI child
            // devnode under their own instance id that exposes the pimou or pikbd interface.
            Write(Hid("vid_046d&pid_c077\\1", MouseClass, MouseInterface, "046D C077 One") +
                  Hid("vid_046d&pid_c077\\2", MouseClass, MouseInterface, "046D C077 Two", "Rentalor") + Driver("vid_046d&pid_c077\\2", PimouInterface) +
                  Hid("vid_046d&pid_c31c\\1", KeyboardClass, KeyboardInterface, "046D C31C Keys", "Rentalor") + Driver("vid_046d&pid_c31c\\1", PikbdInterface));
            var enumerator = Enumerator();

            var mouse = Assert.Single(enumerator.EnumerateRentalorDevices(DeviceType.Mouse));
            Assert.Equal("HID\\VID_046D&PID_C077\\2", mouse.DeviceInstanceId);
            Assert.Equal("Rentalor", mouse.Manufacturer);
            // The path is the child's interface path exactly as written, not the HID device's.
            Assert.Equal("\\\\?\\pi#vid_046d&pid_c077\\2#" + PimouInterface, mouse.DriverInterfacePath);

            var keyboard = Assert.Single(enumerator.EnumerateRentalorDevices(DeviceType.Keyboard));
            Assert.Equal(DeviceType.Keyboard, keyboard.DeviceType);
            Assert.Equal("Keyboard K120", keyboard.FriendlyName);

            // With no type given, mice come before keyboards.
            Assert.Equal(new[] { DeviceType.Mouse, DeviceType.Keyboard }, enumerator.EnumerateRentalorDevices().Select(d => d.DeviceType).ToArray());
            Assert.Throws<ArgumentException>(() => enumerator.EnumerateRentalorDevices(DeviceType.Other));
        }

        [Theory]
        [InlineData(0, ProcessorArchitecture.X86)]
        [InlineData(9, ProcessorArchitecture.Amd64)]
        [InlineData(6, ProcessorArchitecture.IA64)]
        [InlineData(12, ProcessorArchitecture.None)]
        public void PlatformInfoMapsTheNativeArchitecture(int nativeArchitecture, ProcessorArchitecture expected)
        {
            // The table holds only the arch line; 12 is expected to map to None.
            Write($"arch {nativeArchitecture}\n");

            Assert.Equal(expected, PlatformInfo.ProcessorArchitecture);
        }
    }
}
