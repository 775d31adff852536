/*
 * Carries one raw keyboard record from the driver read loop to InputAvailable handlers; the record
 * is set in the constructor and its setter is private.
 */
using Rentalor.UI.Win32;
using System;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// Arguments for the keyboard IInputSource.InputAvailable event.
    /// </summary>
    public class KeyboardInputDataEventArgs: EventArgs
    {
        public KeyboardInputDataEventArgs(NativeStructs.KEYBOARD_INPUT_DATA kid)
        {
            Data = kid;
        }

        public NativeStructs.KEYBOARD_INPUT_DATA Data
        {
            get;
            private set;
        }
    }
}
