/*
 * Feeds Win32 KEYBDINPUT and MOUSEINPUT structs one by one into a DeviceInputState and checks its
 * key-down, toggle and button state after each. The state carries over between calls within a
 * test, so each step depends on the ones before it.
 */
using Rentalor.UI.Devices.InputState;
using Rentalor.UI.Win32;
using Xunit;
using static Rentalor.UI.Win32.NativeEnums;

namespace Rentalor.Tests
{
    public class DeviceInputStateTests
    {
        [Fact]
        public void AKeyGoesDownAndUpAndTogglesOnItsFirstPressOnly()
        {
            var state = new DeviceInputState();

            // Toggle traced: the first down turns NUMLOCK's toggle on, a repeated down with no up
            // between leaves it on, the up keeps it, and the next down turns it off.
            state.UpdateWithInputData(Key(VirtualKey.NUMLOCK, 0));
            Assert.True(state.IsKeyDown(VirtualKey.NUMLOCK));
            Assert.True(state.IsKeyToggled(VirtualKey.NUMLOCK));

            state.UpdateWithInputData(Key(VirtualKey.NUMLOCK, 0));
            Assert.True(state.IsKeyToggled(VirtualKey.NUMLOCK));

            state.UpdateWithInputData(Key(VirtualKey.NUMLOCK, KEYEVENTF.KEYUP));
            Assert.False(state.IsKeyDown(VirtualKey.NUMLOCK));
            Assert.True(state.IsKeyToggled(VirtualKey.NUMLOCK));

            state.UpdateWithInputData(Key(VirtualKey.NUMLOCK, 0));
            Assert.False(state.IsKeyToggled(VirtualKey.NUMLOCK));
            // A key that never went down reads as up.
            Assert.False(state.IsKeyDown(VirtualKey.XBUTTON2));

            var left = (VirtualKey)0x25; // VK_LEFT, an extended key
            // EXTENDEDKEY without KEYUP still counts as a press.
            state.UpdateWithInputData(Key(left, KEYEVENTF.EXTENDEDKEY));
            Assert.True(state.IsKeyDown(left) && state.IsKeyToggled(left));
            state.UpdateWithInputData(Key(left, KEYEVENTF.EXTENDEDKEY | KEYEVENTF.KEYUP));
            Assert.False(state.IsKeyDown(left));
        }

        [Fact]
        public void MouseButtonsSetAndClearTheirKeyAndButtonsDown()
        {
            var state = new DeviceInputState();

            // One event can carry several down flags; each sets both its virtual key and its bit
            // in ButtonsDown.
            state.UpdateWithInputData(Mouse(MOUSEEVENTF.LEFTDOWN | MOUSEEVENTF.RIGHTDOWN | MOUSEEVENTF.MIDDLEDOWN));
            Assert.True(state.IsKeyDown(VirtualKey.LBUTTON) && state.IsKeyDown(VirtualKey.RBUTTON) && state.IsKeyDown(VirtualKey.MBUTTON));
            Assert.Equal(ApplicationMouseButtons.Left | ApplicationMouseButtons.Right | ApplicationMouseButtons.Middle, (ApplicationMouseButtons)state.InputState.ButtonsDown);

            // Only the released buttons clear, so RBUTTON stays down.
            state.UpdateWithInputData(Mouse(MOUSEEVENTF.LEFTUP | MOUSEEVENTF.MIDDLEUP));
            Assert.False(state.IsKeyDown(VirtualKey.LBUTTON) || state.IsKeyDown(VirtualKey.MBUTTON));
            Assert.True(state.IsKeyDown(VirtualKey.RBUTTON));
            Assert.Equal(ApplicationMouseButtons.Right, (ApplicationMouseButtons)state.InputState.ButtonsDown);
        }

        [Fact]
        public void XButtonsFollowMouseDataAndAreLeftAloneWithAWheel()
        {
            var state = new DeviceInputState();

            // mouseData 0x2 names the second X button and 0x1 the first.
            state.UpdateWithInputData(Mouse(MOUSEEVENTF.XDOWN, 0x2));
            Assert.True(state.IsKeyDown(VirtualKey.XBUTTON2));
            Assert.False(state.IsKeyDown(VirtualKey.XBUTTON1));
            Assert.Equal(ApplicationMouseButtons.XButton2, (ApplicationMouseButtons)state.InputState.ButtonsDown);

            // With WHEEL in the same event, XDOWN with 0x1 is expected not to press XBUTTON1.
            state.UpdateWithInputData(Mouse(MOUSEEVENTF.XDOWN | MOUSEEVENTF.WHEEL, 0x1));
            Assert.False(state.IsKeyDown(VirtualKey.XBUTTON1));

            // 0x3 names both X buttons; releasing them brings ButtonsDown back to 0.
            state.UpdateWithInputData(Mouse(MOUSEEVENTF.XUP, 0x3));
            Assert.False(state.IsKeyDown(VirtualKey.XBUTTON2));
            Assert.Equal(0, state.InputState.ButtonsDown);
        }

        private static NativeStructs.KEYBDINPUT Key(VirtualKey key, KEYEVENTF flags)
        {
            // Only the virtual key and flags are set; every other field stays zero.
            return new NativeStructs.KEYBDINPUT { wVk = key, dwFlags = flags };
        }

        private static NativeStructs.MOUSEINPUT Mouse(MOUSEEVENTF flags, int mouseData = 0)
        {
            return new NativeStructs.MOUSEINPUT { dwFlags = flags, mouseData = mouseData };
        }
    }
}
