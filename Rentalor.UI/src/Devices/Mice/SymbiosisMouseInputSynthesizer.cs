/*
 * Forwards mouse events to native handling along with the cursor position, a per-mouse index and a
 * snapshot of the mouse's settings. The snapshot is rebuilt whenever any mouse setting changes,
 * and the input state is copied in, updated by the native call, and written back.
 */
using Rentalor.UI.Devices.Mice;
using Rentalor.UI.Win32;
using System.ComponentModel;
using System.Windows;

namespace Rentalor.UI.Devices.Mice
{
    /// <summary>
    /// An implementation of IMouseInputSynthesizer for virtual mice.
    /// This implementation is intended to be used to send mouse input to
    /// the Symbiosis service.
    /// </summary>
    class SymbiosisMouseInputSynthesizer: IMouseInputSynthesizer
    {
        public SymbiosisMouseInputSynthesizer(Mouse mouse)
        {
            Mouse = mouse;
            // Indices come from a static counter, so synthesizers are numbered 0, 1, 2 in creation
            // order across all mice.
            MouseId = MouseIndexCounter++;

            InitNativeMouseSettings();
            // Any property change rebuilds the whole snapshot; the property name is not checked.
            Mouse.Settings.PropertyChanged += Settings_PropertyChanged;

            NativeMethods.PiSymbs.PiSymbsInitMouseHandling();
        }
        
        Mouse Mouse { get; set; }
        NativeStructs.MOUSESETTINGS MouseSettings { get; set; }
        int MouseId { get; set; }
        
        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InitNativeMouseSettings();
        }

        void InitNativeMouseSettings()
        {
            // Only these five setting values reach native code through this struct.
            MouseSettings = new NativeStructs.MOUSESETTINGS
            {
                AreDesktopInteractionsDisabled = Mouse.Settings.DisableDesktopInteractions,
                DoubleClickSize = Mouse.Settings.DoubleClickRadius,
                DoubleClickTimeout = Mouse.Settings.DoubleClickTimeout,
                IsClickingDisabled = Mouse.Settings.IsClickingDisabled,
                IsClickLockEnabled = Mouse.Settings.IsClickLockEnabled
            };

        }

        public void SynthesizeInput(NativeStructs.MOUSEINPUT input)
        {
            NativeStructs.MOUSEINPUTDATA data = new NativeStructs.MOUSEINPUTDATA
            {
                Input = input,
                MouseMoved = input.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.MOVE),
                MouseOverWindow = 0L,
                ScreenX = (int)Mouse.CursorPosition.X,
                ScreenY = (int)Mouse.CursorPosition.Y
            };

            // The state is passed by ref and assigned back afterwards, so changes native code
            // makes to the struct persist in the mouse's state.
            NativeStructs.INPUTSTATE state = Mouse.DeviceInputState.InputState;
            
            // Invoke native code
            NativeMethods.PiSymbs.PiSymbsProcessMouseInput(data, ref state, MouseSettings, MouseId);

            // Apply updated state
            Mouse.DeviceInputState.InputState = state;
        }
        
        static int MouseIndexCounter;
    }
}
