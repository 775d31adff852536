/*
 * P/Invoke entry points for screen metrics, window placement, key mapping and stock icons. They
 * also cover the device I/O used to talk to the Rentalor drivers and the Symbiosis library's mouse
 * and keyboard processing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Rentalor.UI.Win32
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(NativeEnums.SystemMetric smIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, NativeEnums.SPIF fWinIni);

        [DllImport("user32.dll")]
        public static extern uint GetDoubleClickTime();

        /// <summary>
        /// Returns zero when the code has no mapping.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, NativeEnums.MapVirtualKeyMapTypes uMapType);

        /// <summary>
        /// With NativeConst.HWND_TOPMOST as hWndInsertAfter, the window moves into the topmost
        /// band.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, NativeEnums.SetWindowPosFlags uFlags);

        /// <summary>
        /// Returns an HRESULT. The struct's cbSize must be set before the call, and the icon it
        /// hands back is released with DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetStockIconInfo(NativeEnums.SHSTOCKICONID siid, NativeEnums.SHGSI uFlags, ref NativeStructs.SHSTOCKICONINFO psii);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        public static class IO
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern SafeFileHandle CreateFile(string lpFileName, [MarshalAs(UnmanagedType.U4)] FileAccess dwDesiredAccess, [MarshalAs(UnmanagedType.U4)] FileShare dwShareMode, IntPtr lpSecurityAttributes, [MarshalAs(UnmanagedType.U4)] FileMode dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

            /// <summary>
            /// The buffers are raw pointers that the caller allocates and sizes; lpBytesReturned
            /// reports how much of the output buffer the driver filled.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);
        }

        /// <summary>
        /// The control codes of the Rentalor mouse (pimou) and keyboard (pikbd) drivers, which this
        /// code does not hold: declared here in their plainest form, CTL_CODE(FILE_DEVICE_UNKNOWN,
        /// 0x800 + n, METHOD_BUFFERED, FILE_ANY_ACCESS).
        /// </summary>
        public static class IOCTL
        {
            /// <summary>
            /// Worked through: 0x22 &lt;&lt; 16 is 0x220000 and 0x800 &lt;&lt; 2 is 0x2000, so
            /// PIMOU_ATTACH is 0x222000. Each next function number adds 4, giving 0x222004,
            /// 0x222008 and 0x22200C. METHOD_BUFFERED and FILE_ANY_ACCESS are zero, so they add no
            /// bits.
            /// </summary>
            public const uint PIMOU_ATTACH = (0x22 << 16) | (0x800 << 2);
            public const uint PIMOU_DETACH = (0x22 << 16) | (0x801 << 2);
            public const uint PIKBD_ATTACH = (0x22 << 16) | (0x802 << 2);
            public const uint PIKBD_DETACH = (0x22 << 16) | (0x803 << 2);
        }

        /// <summary>
        /// The entry points of the Symbiosis library, PiSymbs.dll, which this code does not hold:
        /// declared here in their plainest form, as the callers use them.
        /// </summary>
        public static class PiSymbs
        {
            [DllImport("PiSymbs.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void PiSymbsInitMouseHandling();

            /// <summary>
            /// The structs go by value except INPUTSTATE, which goes by reference, so the library's
            /// changes to it reach the caller.
            /// </summary>
            [DllImport("PiSymbs.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void PiSymbsProcessMouseInput(NativeStructs.MOUSEINPUTDATA data, ref NativeStructs.INPUTSTATE state, NativeStructs.MOUSESETTINGS settings, int mouseId);

            [DllImport("PiSymbs.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void PiSymbsInitKeyboardHandling();

            /// <summary>
            /// The keyboard call likewise updates INPUTSTATE in place and is given a position
            /// alongside each key.
            /// </summary>
            [DllImport("PiSymbs.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void PiSymbsProcessKeyboardInput(NativeStructs.KEYBDINPUT input, ref NativeStructs.INPUTSTATE state, NativeStructs.POINT position);
        }
    }
}
