using System;

namespace Rentalor.Devices.Native
{
    /// <summary>
    /// GUID-s for different types of devices
    /// </summary>
    public static class DeviceGuids
    {
        /// <summary>
        /// Driver interface GUIDs for the Rentalor virtual mouse and keyboard.
        /// </summary>
        public static readonly Guid DevInterfacePimou = new Guid(1026261667, 2762, 19971, 174, 123, 95, 147, 151, 62, 195, 209);
        public static readonly Guid DevInterfacePikbd = new Guid(1628719001u, 36628, 20195, 189, 32, 252, 240, 231, 151, 124, 76);

        /// <summary>
        /// Standard setup class GUIDs for mice and keyboards.
        /// </summary>
        public static readonly Guid MouseClass = new Guid("4d36e96f-e325-11ce-bfc1-08002be10318");
        public static readonly Guid KeyboardClass = new Guid("4d36e96b-e325-11ce-bfc1-08002be10318");

        /// <summary>
        /// Standard device interface GUIDs that give the openable HID path.
        /// </summary>
        public static readonly Guid DevInterfaceMouse = new Guid("378DE44C-56EF-11D1-BC8C-00A0C91405DD");
        public static readonly Guid DevInterfaceKeyboard = new Guid("884b96c3-56ef-11d1-bc8c-00a0c91405dd");
    }
}
