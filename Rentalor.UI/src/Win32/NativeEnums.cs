/*
 * Win32 values for mouse and keyboard input, system metrics, window placement and stock icons,
 * grouped as enums so that the P/Invoke signatures are typed.
 */
using System;

namespace Rentalor.UI.Win32
{
    public static class NativeEnums
    {
        [Flags]
        public enum MOUSEEVENTF : uint
        {
            /// <summary>
            /// MOVE alone gives relative motion in dx and dy; with ABSOLUTE, dx and dy are
            /// normalised to 0..65535.
            /// </summary>
            MOVE = 0x0001,
            LEFTDOWN = 0x0002,
            LEFTUP = 0x0004,
            RIGHTDOWN = 0x0008,
            RIGHTUP = 0x0010,
            MIDDLEDOWN = 0x0020,
            MIDDLEUP = 0x0040,
            XDOWN = 0x0080,
            XUP = 0x0100,
            /// <summary>
            /// WHEEL puts the signed delta in mouseData, one notch being 120.
            /// </summary>
            WHEEL = 0x0800,
            VIRTUALDESK = 0x4000,
            ABSOLUTE = 0x8000,
        }

        /// <summary>
        /// The X button that an XDOWN or XUP event's mouseData names.
        /// </summary>
        [Flags]
        public enum MOUSEEXBUTTONFLAGS : uint
        {
            MOUSEEVENTF_XBUTTON1 = 0x0001,
            MOUSEEVENTF_XBUTTON2 = 0x0002,
        }

        public enum VirtualKey : ushort
        {
            LBUTTON = 0x01,
            RBUTTON = 0x02,
            MBUTTON = 0x04,
            XBUTTON1 = 0x05,
            XBUTTON2 = 0x06,
            NUMLOCK = 0x90,
        }

        /// <summary>
        /// The bits of INPUTSTATE.ButtonsDown, one a mouse button.
        /// </summary>
        [Flags]
        public enum ApplicationMouseButtons
        {
            /// <summary>
            /// Left is 0x01 here, while MOUSEEVENTF.LEFTDOWN is 0x0002, so each scheme needs its
            /// own mapping.
            /// </summary>
            Left = 0x01,
            Right = 0x02,
            Middle = 0x04,
            XButton1 = 0x08,
            XButton2 = 0x10,
        }

        /// <summary>
        /// KEYBOARD_INPUT_DATA.Flags: KEY_BREAK, KEY_E0 and KEY_E1.
        /// </summary>
        [Flags]
        public enum KeyboardData : ushort
        {
            /// <summary>
            /// BREAK marks a key release; E0 and E1 mark the prefixed scan codes of extended keys.
            /// </summary>
            KEYBOARD_BREAK = 0x01,
            KEYBOARD_E0 = 0x02,
            KEYBOARD_E1 = 0x04,
        }

        public enum MapVirtualKeyMapTypes : uint
        {
            /// <summary>
            /// Maps a scan code to a virtual key without telling left keys from right ones.
            /// </summary>
            MAPVK_VSC_TO_VK = 0x01,
        }

        /// <summary>
        /// A keyboard scan code.
        /// </summary>
        public enum ScanCodeShort : ushort
        {
        }

        [Flags]
        public enum KEYEVENTF : uint
        {
            EXTENDEDKEY = 0x0001,
            KEYUP = 0x0002,
        }

        public enum SystemMetric
        {
            /// <summary>
            /// Width in pixels of the rectangle that a second click must fall in to count as a
            /// double click.
            /// </summary>
            SM_CXDOUBLECLK = 36,
            SM_CXVIRTUALSCREEN = 78,
            SM_CYVIRTUALSCREEN = 79,
        }

        [Flags]
        public enum SPIF : uint
        {
            None = 0x00,
        }

        [Flags]
        public enum FileAttribute : uint
        {
            GenericWrite = 0x40000000,
        }

        [Flags]
        public enum FileFlagEnums : uint
        {
            FILE_FLAG_OVERLAPPED = 0x40000000,
        }

        [Flags]
        public enum SetWindowPosFlags : uint
        {
            /// <summary>
            /// IgnoreResize is SWP_NOSIZE, so cx and cy are ignored; DoNotActivate is
            /// SWP_NOACTIVATE.
            /// </summary>
            IgnoreResize = 0x0001,
            DoNotActivate = 0x0010,
        }

        public enum SHSTOCKICONID : uint
        {
            SIID_SHIELD = 77,
        }

        [Flags]
        public enum SHGSI : uint
        {
            /// <summary>
            /// The icon handle returned with SHGSI_ICON must be freed with DestroyIcon.
            /// </summary>
            SHGSI_ICON = 0x000000100,
        }
    }
}
