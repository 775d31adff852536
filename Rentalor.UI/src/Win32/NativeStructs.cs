using System;
using System.Runtime.InteropServices;

namespace Rentalor.UI.Win32
{
    public static class NativeStructs
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public NativeEnums.MOUSEEVENTF dwFlags;
            public uint time;
            /// <summary>
            /// ULONG_PTR, at the 64-bit width of the Windows this runs on.
            /// </summary>
            public ulong dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public NativeEnums.VirtualKey wVk;
            public NativeEnums.ScanCodeShort wScan;
            public NativeEnums.KEYEVENTF dwFlags;
            public uint time;
            public UIntPtr dwExtraInfo;
        }

        /// <summary>
        /// The mouse class driver's MOUSE_INPUT_DATA, as the Rentalor mouse driver hands it on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSE_INPUT_DATA
        {
            public ushort UnitId;
            public ushort Flags;
            public MOUSE_BUTTON_INFO ButtonInfo;
            public uint RawButtons;
            public int LastX;
            public int LastY;
            public uint ExtraInformation;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSE_BUTTON_INFO
        {
            public ushort ButtonFlags;
            /// <summary>
            /// The wheel delta, which is signed.
            /// </summary>
            public short ButtonData;
        }

        /// <summary>
        /// The keyboard class driver's KEYBOARD_INPUT_DATA, 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBOARD_INPUT_DATA
        {
            public ushort UnitId;
            public ushort MakeCode;
            public ushort Flags;
            public ushort Reserved;
            public uint ExtraInformation;
        }

        /// <summary>
        /// A device's key state for the Symbiosis library: two bits per virtual key in KeyState,
        /// and the ApplicationMouseButtons held down.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct INPUTSTATE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] KeyState;
            public int ButtonsDown;
        }

        /// <summary>
        /// One mouse event for the Symbiosis library, with the cursor position it moves to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUTDATA
        {
            public MOUSEINPUT Input;
            [MarshalAs(UnmanagedType.Bool)]
            public bool MouseMoved;
            public long MouseOverWindow;
            public int ScreenX;
            public int ScreenY;
        }

        /// <summary>
        /// A mouse's settings for the Symbiosis library.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSESETTINGS
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool AreDesktopInteractionsDisabled;
            public int DoubleClickSize;
            public int DoubleClickTimeout;
            [MarshalAs(UnmanagedType.Bool)]
            public bool IsClickingDisabled;
            [MarshalAs(UnmanagedType.Bool)]
            public bool IsClickLockEnabled;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysImageIndex;
            public int iIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }
    }
}
