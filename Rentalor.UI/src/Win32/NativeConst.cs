/*
 * HWND_TOPMOST is passed to SetWindowPos to keep a window above non-topmost ones.
 */
using System;

namespace Rentalor.UI.Win32
{
    internal static class NativeConst
    {
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
    }
}
