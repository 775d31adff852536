/*
 * Tracks which keys and mouse buttons are held and which keys are toggled on, in a packed per-key
 * bit table inside a native INPUTSTATE struct that native input handling reads. The two
 * UpdateWithInputData overloads fold mouse and keyboard events into that table, and the mouse
 * overload also keeps a separate ButtonsDown bitmask in step with it. The helpers at the end do
 * all the bit addressing: each virtual-key code gets two bits, a down bit and a toggle bit just
 * above it, so four keys share one byte.
 */
using Rentalor.UI.Win32;

namespace Rentalor.UI.Devices.InputState
{
    /// <summary>
    /// Contains the current input state for a device.
    /// </summary>
    public class DeviceInputState
    {
        /// <summary>
        /// The single copy of the state; the InputState property hands it out and replaces it
        /// wholesale.
        /// </summary>
        NativeStructs.INPUTSTATE inputState;
        
        public DeviceInputState()
        {
            inputState = new NativeStructs.INPUTSTATE();
            // 256 possible key codes at two bits each need 512 bits, which is exactly 64 bytes,
            // and GET_KS_BYTE never returns more than 63.
            inputState.KeyState = new byte[64];
        }

        /// <summary>
        /// Synthesizers read this to pass the state to native code and may assign back the struct
        /// the native call returned. Because KeyState is an array, writes made through any copy of
        /// the struct land in the same array.
        /// </summary>
        internal NativeStructs.INPUTSTATE InputState
        {
            get
            {
                return inputState;
            }

            set
            {
                inputState = value;
            }
        }

        /// <summary>
        /// Updates the mouse input state based on the specified
        /// mouse input data.
        /// </summary>
        /// <param name="data">The new mouse input data.</param>
        public void UpdateWithInputData(NativeStructs.MOUSEINPUT data)
        {
            // ks refers to the same array as inputState.KeyState, so bit changes through it need
            // no write-back.
            byte[] ks = inputState.KeyState;

            // Handle key down/up events
            if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.LEFTDOWN))
            {
                // If one record carries both the down and the up flag for a button, the down
                // branch wins and the up flag is ignored; the same holds for the middle, right and
                // X buttons.
                SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.LBUTTON, true);
                // ButtonsDown mirrors the down bit of the matching key, so any new button must
                // update both together.
                inputState.ButtonsDown |= (int)NativeEnums.ApplicationMouseButtons.Left;
            }
            else if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.LEFTUP))
            {
                SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.LBUTTON, false);
                inputState.ButtonsDown &= ~(int)NativeEnums.ApplicationMouseButtons.Left;
            }

            if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.MIDDLEDOWN))
            {
                SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.MBUTTON, true);
                inputState.ButtonsDown |= (int)NativeEnums.ApplicationMouseButtons.Middle;
            }
            else if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.MIDDLEUP))
            {
                SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.MBUTTON, false);
                inputState.ButtonsDown &= ~(int)NativeEnums.ApplicationMouseButtons.Middle;
            }

            if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.RIGHTDOWN))
            {
                SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.RBUTTON, true);
                inputState.ButtonsDown |= (int)NativeEnums.ApplicationMouseButtons.Right;
            }
            else if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.RIGHTUP))
            {
                SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.RBUTTON, false);
                inputState.ButtonsDown &= ~(int)NativeEnums.ApplicationMouseButtons.Right;
            }

            if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XDOWN) ||
                data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XUP))
            {
                // An X-button event that also carries the wheel flag leaves X-button state
                // untouched; left, middle and right changes above are already applied by then.
                if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.WHEEL))
                {
                    return;
                }
            }

            if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XDOWN))
            {
                // mouseData bit 0x1 selects the first X button and 0x2 the second; with mouseData
                // 3 both change together.
                if ((data.mouseData & 0x1) == 0x1)
                {
                    SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.XBUTTON1, true);
                    inputState.ButtonsDown |= (int)NativeEnums.ApplicationMouseButtons.XButton1;
                }

                if ((data.mouseData & 0x2) == 0x2)
                {
                    SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.XBUTTON2, true);
                    inputState.ButtonsDown |= (int)NativeEnums.ApplicationMouseButtons.XButton2;
                }
            }
            else if (data.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XUP))
            {
                if ((data.mouseData & 0x1) == 0x1)
                {
                    SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.XBUTTON1, false);
                    inputState.ButtonsDown &= ~(int)NativeEnums.ApplicationMouseButtons.XButton1;
                }

                if ((data.mouseData & 0x2) == 0x2)
                {
                    SET_KEY_DOWN(ks, (byte)NativeEnums.VirtualKey.XBUTTON2, false);
                    inputState.ButtonsDown &= ~(int)NativeEnums.ApplicationMouseButtons.XButton2;
                }
            }
        }

        /// <summary>
        /// Updates the keyboard input state based on the specified
        /// keyboard input data.
        /// </summary>
        /// <param name="data">The new keyboard input data.</param>
        public void UpdateWithInputData(NativeStructs.KEYBDINPUT data)
        {
            byte[] ks = this.InputState.KeyState;
            // Only the low byte of the virtual-key code addresses the table.
            byte key = (byte)data.wVk;

            // A key is toggled by pressing and releasing it; a press is any event without KEYUP,
            // an extended key's included.
            // IsKeyToggled() returns true for those keys that are currently toggled on.
            if (!data.dwFlags.HasFlag(NativeEnums.KEYEVENTF.KEYUP))
            {
                // Only the first press of a held key flips the toggle bit; repeated presses while
                // it is already down leave it alone. Example: toggle clear, a press sets toggle
                // and down, further presses change nothing, release clears down but keeps toggle,
                // and the next press clears toggle.
                if (!IS_KEY_DOWN(ks, key))
                {
                    SET_KEY_TOGGLED(ks, key, !IS_KEY_TOGGLED(ks, key));
                }
                SET_KEY_DOWN(ks, key, true);
            }
            else
            {
                SET_KEY_DOWN(ks, key, false);
            }
        }

        public bool IsKeyToggled(NativeEnums.VirtualKey key)
        {
            byte[] ks = this.InputState.KeyState;
            return IS_KEY_TOGGLED(ks, (byte)key);
        }

        public bool IsKeyDown(NativeEnums.VirtualKey key)
        {
            byte[] ks = this.InputState.KeyState;
            return IS_KEY_DOWN(ks, (byte)key);
        }

        /// <summary>
        /// Four keys per byte; vk * 2 / 8 is computed in int, so vk 37 gives 74 / 8 = byte 9 and vk
        /// 255 gives byte 63.
        /// </summary>
        byte GET_KS_BYTE(byte vk) {
            return (byte)(vk * 2 / 8);
        }

        byte GET_KS_DOWN_BIT(byte vk) {
            // Shift binds looser than multiplication, so this is 1 << ((vk % 4) * 2): for vk 37,
            // 37 % 4 = 1 and the down bit is 1 << 2 = 0x04.
            return (byte)(1 << (vk % 4) * 2);
        }

        byte GET_KS_TOGGLE_BIT(byte vk) {
            // For vk 37 the toggle bit is 1 << 3 = 0x08, one above its down bit.
            return (byte)(1 << (vk % 4) * 2 + 1);
        }

        bool IS_KEY_DOWN(byte[] ks, byte vk) {
            return (ks[GET_KS_BYTE(vk)] & GET_KS_DOWN_BIT(vk)) != 0;
        }

        bool IS_KEY_TOGGLED(byte[] ks, byte vk) {
            return (ks[GET_KS_BYTE(vk)] & GET_KS_TOGGLE_BIT(vk)) != 0;
        }

        void SET_KEY_DOWN(byte[] ks, byte vk, bool down) {
            if (down)
            {
                ks[GET_KS_BYTE(vk)] |= GET_KS_DOWN_BIT(vk);
            }
            else
            {
                // The cast is needed because ~ promotes the byte mask to int.
                ks[GET_KS_BYTE(vk)] &= (byte)~GET_KS_DOWN_BIT(vk);
            }
        }

        /// <summary>
        /// Same addressing as SET_KEY_DOWN but on the toggle bit; the bool argument is the new
        /// toggle value.
        /// </summary>
        void SET_KEY_TOGGLED(byte[] ks, byte vk, bool down) {
            if (down)
            {
                ks[GET_KS_BYTE(vk)] |= GET_KS_TOGGLE_BIT(vk);
            }
            else
            {
                ks[GET_KS_BYTE(vk)] &= (byte)~GET_KS_TOGGLE_BIT(vk);
            }
        }
    }
}
