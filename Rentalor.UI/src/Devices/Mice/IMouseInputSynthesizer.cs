using Rentalor.UI.Win32;

namespace Rentalor.UI.Devices.Mice
{
    /// <summary>
    /// Passes a mouse's input on.
    /// </summary>
    public interface IMouseInputSynthesizer
    {
        void SynthesizeInput(NativeStructs.MOUSEINPUT input);
    }
}
