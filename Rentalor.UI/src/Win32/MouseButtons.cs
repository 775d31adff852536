/*
 * Bit values that a mouse class driver record carries for buttons and movement. They differ from
 * MOUSEEVENTF's, so input must be translated: left down is 0x0001 here but 0x0002 there.
 */
namespace Rentalor.UI.Win32
{
    /// <summary>
    /// MOUSE_INPUT_DATA.ButtonFlags of the mouse class driver.
    /// </summary>
    internal static class MouseButtons
    {
        public const ushort MOUSE_LEFT_BUTTON_DOWN = 0x0001;
        public const ushort MOUSE_LEFT_BUTTON_UP = 0x0002;
        public const ushort MOUSE_RIGHT_BUTTON_DOWN = 0x0004;
        public const ushort MOUSE_RIGHT_BUTTON_UP = 0x0008;
        public const ushort MOUSE_MIDDLE_BUTTON_DOWN = 0x0010;
        public const ushort MOUSE_MIDDLE_BUTTON_UP = 0x0020;
        public const ushort MOUSE_XBUTTON1_DOWN = 0x0040;
        public const ushort MOUSE_XBUTTON1_UP = 0x0080;
        public const ushort MOUSE_XBUTTON2_DOWN = 0x0100;
        public const ushort MOUSE_XBUTTON2_UP = 0x0200;
        /// <summary>
        /// With this bit set, ButtonData holds the signed wheel delta.
        /// </summary>
        public const ushort MOUSE_WHEEL = 0x0400;
    }

    /// <summary>
    /// MOUSE_INPUT_DATA.Flags of the mouse class driver.
    /// </summary>
    internal static class MouseButtonFlags
    {
        /// <summary>
        /// When set, LastX and LastY are absolute positions from 0 to 65535 rather than relative
        /// motion.
        /// </summary>
        public const ushort MOUSE_MOVE_ABSOLUTE = 0x0001;
        public const ushort MOUSE_VIRTUAL_DESKTOP = 0x0002;
    }
}
