using Rentalor.UI.Devices.Mice;
using Rentalor.UI.Win32;
using System.Windows;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// An implementation of IKeyboardInputSynthesizer.
    /// This implementation is intended to be used to send keyboard input to
    /// the Symbiosis service.
    /// </summary>
    class SymbiosisKeyboardInputSynthesizer: IKeyboardInputSynthesizer
    {
        /// <summary>
        /// Native keyboard handling is initialised once per synthesizer, and input is tied to the
        /// given mouse.
        /// </summary>
        public SymbiosisKeyboardInputSynthesizer(Mouse mouse)
        {            
            Mouse = mouse;
            NativeMethods.PiSymbs.PiSymbsInitKeyboardHandling();
        }

        Mouse Mouse { get; set; }

        public void SynthesizeInput(NativeStructs.KEYBDINPUT input)
        {
            NativeStructs.POINT pos = new NativeStructs.POINT();
            pos.X = (int)Mouse.CursorPosition.X;
            pos.Y = (int)Mouse.CursorPosition.Y;

            // Native code may update this copy, but it is not written back, so the mouse state
            // changes only through DeviceInputState.
            NativeStructs.INPUTSTATE state = Mouse.DeviceInputState.InputState;

            // Invoke native code
            NativeMethods.PiSymbs.PiSymbsProcessKeyboardInput(input, ref state, pos);
        }
    }
}
