using Rentalor.UI.Win32;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// Passes a keyboard's input on.
    /// </summary>
    public interface IKeyboardInputSynthesizer
    {
        void SynthesizeInput(NativeStructs.KEYBDINPUT input);
    }
}
