/*
 * Turns raw keyboard records into Win32-style keyboard events and passes each to a synthesizer,
 * timing every record. It subscribes to the keyboard's input source, converts each record, updates
 * the associated mouse's input state first and then synthesizes, so the state a synthesizer reads
 * already includes the current event. Keyboard state lives on the mouse rather than the keyboard,
 * and the NumLock check reads it from there. A one-shot timer reports average and maximum
 * processing times every minute.
 */
using Rentalor.Common;
using Rentalor.UI.Devices.InputState;
using Rentalor.UI.Devices.Mice;
using Rentalor.UI.Win32;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// Manages the processing of user input from a PI keyboard
    /// and corresponding input device.
    /// </summary>
    class KeyboardInputProcessor : System.IDisposable
    {
        /// <summary>
        /// The keyboard must already have its Mouse and InputSource set; both are dereferenced
        /// here.
        /// </summary>
        public KeyboardInputProcessor(Keyboard keyboard)
        {            
            Mouse = keyboard.Mouse;
            ProcessingTimes = new StatisticsRecorder();
            Stopwatch = new Stopwatch();

            // The synthesizer and this processor share one mouse and therefore one
            // DeviceInputState.
            KeyboardSynthesizer = new SymbiosisKeyboardInputSynthesizer(Mouse);
            keyboard.InputSource.InputAvailable += InputSource_InputAvailable;

            // Schedule telemetry
            int reportTimeout = 60000;
            // A period of Timeout.Infinite makes the timer fire once; the callback re-arms it only
            // after reporting, so reports never overlap even when one is slow.
            metricsTimer = new Timer(_ =>
            {               
                // Both metrics carry the same pair of device instance ids, so they can be matched
                // per keyboard and mouse pair.
                App.Telemetry.TrackMetric("KeyboardProcessingTimeAverageMs",
                    ProcessingTimes.Average,
                    new Dictionary<string, string>
                    {
                        ["AssociatedMouseDeviceInstanceId"] = Mouse.DeviceInfo.DeviceInstanceId,
                        ["KeyboardDeviceInstanceId"] = keyboard.DeviceInfo.DeviceInstanceId
                    });

                App.Telemetry.TrackMetric("KeyboardProcessingTimeMaxMs",
                    ProcessingTimes.Max,
                    new Dictionary<string, string>
                    {
                        ["AssociatedMouseDeviceInstanceId"] = Mouse.DeviceInfo.DeviceInstanceId,
                        ["KeyboardDeviceInstanceId"] = keyboard.DeviceInfo.DeviceInstanceId
                    });

                // Re-arms for another minute, unless Dispose has run meanwhile.
                try
                {
                    metricsTimer.Change(reportTimeout, Timeout.Infinite);
                }
                catch (System.ObjectDisposedException)
                {
                }
            }, null, reportTimeout, Timeout.Infinite);
        }

        Rentalor.UI.Devices.Mice.Mouse Mouse { get; set; }
        Timer metricsTimer;
        IKeyboardInputSynthesizer KeyboardSynthesizer { get; set; }
        StatisticsRecorder ProcessingTimes { get; set; }
        Stopwatch Stopwatch { get; set; }
        
        /// <summary>
        /// Handles input data from the associated input source.
        /// </summary>
        void InputSource_InputAvailable(object sender, KeyboardInputDataEventArgs e)
        {
            // Timing covers conversion, state update and synthesis for one raw record, including
            // the second event of an E1 record.
            Stopwatch.Restart();

            // Convert raw input to our data format.
            ConvertKeyboardInputData(e.Data, input =>
            {
                // Update keyboard input state
                Mouse.DeviceInputState.UpdateWithInputData(input);

                // Pass input to synthesizer
                KeyboardSynthesizer.SynthesizeInput(input);
            });

            Stopwatch.Stop();
            // ElapsedMilliseconds is whole milliseconds, so records handled in under one
            // millisecond are recorded as 0.
            ProcessingTimes.Push(Stopwatch.ElapsedMilliseconds);
        }
        
        /// <summary>
        /// The callback runs zero, one or two times per record: zero when there is no virtual-key
        /// mapping, two for E1 records.
        /// </summary>
        void ConvertKeyboardInputData(NativeStructs.KEYBOARD_INPUT_DATA inputData, System.Action<NativeStructs.KEYBDINPUT> onInputCallback)
        {
            ushort scanCode = 0;
            ushort vkCode = 0;
            
            // Translate make code to virtual key code.
            scanCode = (ushort)(inputData.MakeCode & 0x7f);
            // Only the low seven bits of the make code are kept before prefix bits are added:
            // MakeCode 0x1D with the E0 flag becomes 0xE01D.
            if ((inputData.Flags & (ushort)NativeEnums.KeyboardData.KEYBOARD_E0) != 0)
            {
                scanCode |= 0xe000;
            }

            if ((inputData.Flags & (ushort)NativeEnums.KeyboardData.KEYBOARD_E1) != 0)
            {
                scanCode |= 0xe100;
            }

            // MapVirtualKey returns 0 when a scan code has no mapping, which the next check relies
            // on.
            vkCode = (ushort)NativeMethods.MapVirtualKey(scanCode, NativeEnums.MapVirtualKeyMapTypes.MAPVK_VSC_TO_VK);

            // If there is no translation, discard this input
            if (vkCode == 0)
            {
                return;
            }

            // The 0x0800 bit in the mapped code marks the keys remapped while NumLock is toggled
            // on; NumLock is read from the mouse's input state, so it reflects presses already
            // passed through the callback.
            if ((vkCode & 0x0800) != 0 && Mouse.DeviceInputState.IsKeyToggled(NativeEnums.VirtualKey.NUMLOCK))
            {
                // Only the low byte is kept from here on, which also clears the 0x0100 bit, so
                // keys handled in this branch never get EXTENDEDKEY below. Example: 0x082D becomes
                // 0x2D and then 0x60.
                vkCode &= 0xff;
                switch (vkCode)
                {
                    // These four codes and any unlisted code keep their value; the cases below
                    // move eleven codes into 0x60 to 0x69 or to 0x6E.
                    case 0x29:
                    case 0x2a:
                    case 0x2b:
                    case 0x2c:
                        break;
                    case 0x2d:
                        vkCode = 0x60;
                        break;
                    case 0x23:
                        vkCode = 0x61;
                        break;
                    case 0x28:
                        vkCode = 0x62;
                        break;
                    case 0x22:
                        vkCode = 0x63;
                        break;
                    case 0x25:
                        vkCode = 0x64;
                        break;
                    case 0x0c:
                        vkCode = 0x65;
                        break;
                    case 0x27:
                        vkCode = 0x66;
                        break;
                    case 0x24:
                        vkCode = 0x67;
                        break;
                    case 0x26:
                        vkCode = 0x68;
                        break;
                    case 0x21:
                        vkCode = 0x69;
                        break;
                    case 0x2e:
                        vkCode = 0x6e;
                        break;
                    default:
                        break;
                }
            }

            // Prefix bits are dropped from wScan; extended status comes only from the mapped
            // code's 0x0100 bit.
            NativeStructs.KEYBDINPUT input = new NativeStructs.KEYBDINPUT
            {                
                wVk = (NativeEnums.VirtualKey)(vkCode & 0xff),
                wScan = (NativeEnums.ScanCodeShort)(scanCode & 0x7f),
                dwFlags = 0,
                time = 0,
                dwExtraInfo = new System.UIntPtr(inputData.ExtraInformation)
            };

            // A break record becomes a key-up; every other record is a key-down.
            if ((inputData.Flags & (ushort)NativeEnums.KeyboardData.KEYBOARD_BREAK) != 0)
            {
                input.dwFlags |= NativeEnums.KEYEVENTF.KEYUP;
            }

            if ((vkCode & 0x0100) != 0)
            {
                input.dwFlags |= NativeEnums.KEYEVENTF.EXTENDEDKEY;
            }

            // Synthesize the event
            onInputCallback(input);

            // The B_E1 flag is used when device sends 2 keydown or 2 keyup events.
            // The event we synthesized should be the key-down one.
            // Now generate the second one.
            if ((inputData.Flags & (ushort)NativeEnums.KeyboardData.KEYBOARD_E1) != 0)
            {
                // Synthesize a key-up event
                input.dwFlags |= NativeEnums.KEYEVENTF.KEYUP;
                // If the record was already a break, both events carry KEYUP and are identical.
                onInputCallback(input);
            }
        }

        /// <summary>
        /// Only the telemetry timer is released; the InputAvailable handler stays subscribed to the
        /// input source.
        /// </summary>
        public void Dispose()
        {
            metricsTimer.Dispose();
        }
    }
}
