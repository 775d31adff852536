/*
 * Turns each raw driver mouse packet into one or more Win32 MOUSEINPUT records. For each record it
 * updates the mouse's tracked cursor position and button state, then passes the record to a
 * synthesizer. The constructor subscribes to the mouse's InputSource, so the source must be
 * assigned before a processor is built. Screen size and system acceleration settings are read once
 * there. A one-shot timer, re-armed after each report, sends average and maximum handling time
 * every minute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Threading;
using Rentalor.Common;
using Rentalor.UI.Win32;

namespace Rentalor.UI.Devices.Mice
{
	internal class MouseInputProcessor : IDisposable
	{
		int virtualScreenWidth;
		int virtualScreenHeight;
		/// <summary>
		/// Filled once in the constructor, so later changes to the system mouse settings are not
		/// seen.
		/// </summary>
		int[] accelerationThresholds = new int[3];

		public MouseInputProcessor(Mouse mouse)
		{
			Mouse = mouse;

			Stopwatch = new Stopwatch();
			ProcessingDelayStatistics = new StatisticsRecorder();

			// Read once, so displays added or rearranged later do not change the
			// absolute-coordinate mapping below.
			virtualScreenWidth = NativeMethods.GetSystemMetrics(NativeEnums.SystemMetric.SM_CXVIRTUALSCREEN);
			virtualScreenHeight = NativeMethods.GetSystemMetrics(NativeEnums.SystemMetric.SM_CYVIRTUALSCREEN);

			// The array is pinned because SystemParametersInfo writes the three ints through a raw
			// pointer, and unpinned once it has.
			GCHandle accelerationThresholdsHandle = GCHandle.Alloc(accelerationThresholds, GCHandleType.Pinned);
			NativeMethods.SystemParametersInfo(
				3, // SPI_GETMOUSE
				0, // SPI_GETMOUSE returns pvParam array of three int (System.Int32) values x, y, z. x and y are the threshold levels used by the system to decide to perform mouse acceleration. z is the acceleration multiplier.
				accelerationThresholdsHandle.AddrOfPinnedObject(),
				NativeEnums.SPIF.None);
			accelerationThresholdsHandle.Free();

			MouseSynthesizer = new SymbiosisMouseInputSynthesizer(mouse);

			// The handler delegate references this processor, so it stays reachable through the
			// input source even when the creator keeps no reference to it.
			mouse.InputSource.InputAvailable += InputSource_InputAvailable;

			int reportTimeout = 60000;
			// The timer fires once after a minute and is re-armed inside its callback, so
			// callbacks cannot overlap. The first callback comes a minute later, by which time
			// metricsTimer has been assigned.
			metricsTimer = new Timer(_ =>
			{
				App.Telemetry.TrackMetric("MouseProcessingTimeAverageMs", ProcessingDelayStatistics.Average, new Dictionary<string, string>() { { "MouseDeviceInstanceId", Mouse.DeviceInfo.DeviceInstanceId } });
				App.Telemetry.TrackMetric("MouseProcessingTimeMaxMs", ProcessingDelayStatistics.Max, new Dictionary<string, string>() { { "MouseDeviceInstanceId", Mouse.DeviceInfo.DeviceInstanceId } });
				// Re-arms for another minute, unless Dispose has run meanwhile.
				try
				{
					metricsTimer.Change(reportTimeout, Timeout.Infinite);
				}
				catch (ObjectDisposedException)
				{
				}
			}, null, reportTimeout, Timeout.Infinite);
		}

		private Mouse Mouse { get; set; }
		private IMouseInputSynthesizer MouseSynthesizer { get; set; }
		private Stopwatch Stopwatch { get; set; }
		private StatisticsRecorder ProcessingDelayStatistics { get; set; }
		private Timer metricsTimer;

		private void InputSource_InputAvailable(object sender, MouseInputDataEventArgs e)
		{
			// The timing covers the conversion and every callback it makes. ElapsedMilliseconds
			// truncates, so anything under 1 ms records as 0.
			Stopwatch.Restart();

			// The callback can run up to three times for one packet, each time in the order
			// position, button state, synthesis.
			ConvertMouseInputData(e.Data, (input) =>
			{
				Mouse.CursorPosition = GetUpdatedCursorPos(input);
				Mouse.DeviceInputState.UpdateWithInputData(input);
				MouseSynthesizer.SynthesizeInput(input);
			});

			Stopwatch.Stop();
			ProcessingDelayStatistics.Push(Stopwatch.ElapsedMilliseconds);
		}

		/// <summary>
		/// Splits one packet into separate records because mouseData holds either an X-button
		/// identity or a wheel delta, not both. For example, a packet with movement, XBUTTON2 down
		/// and a wheel turn produces two records. The first carries MOVE plus XDOWN with XBUTTON2
		/// in mouseData; the second carries WHEEL with the wheel data.
		/// </summary>
		private void ConvertMouseInputData(NativeStructs.MOUSE_INPUT_DATA mid, Action<NativeStructs.MOUSEINPUT> onInputCallback)
		{
			NativeStructs.MOUSEINPUT pmi = new NativeStructs.MOUSEINPUT();
			pmi.dx = mid.LastX;
			pmi.dy = mid.LastY;
			pmi.mouseData = 0;
			pmi.dwFlags = 0;
			pmi.time = 0;
			pmi.dwExtraInfo = mid.ExtraInformation;

			if (pmi.dx != 0 || pmi.dy != 0)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.MOVE;
			}

			if ((mid.Flags & MouseButtonFlags.MOUSE_MOVE_ABSOLUTE) == MouseButtonFlags.MOUSE_MOVE_ABSOLUTE)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.ABSOLUTE;
			}

			if ((mid.Flags & MouseButtonFlags.MOUSE_VIRTUAL_DESKTOP) == MouseButtonFlags.MOUSE_VIRTUAL_DESKTOP)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.VIRTUALDESK;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_LEFT_BUTTON_DOWN) == MouseButtons.MOUSE_LEFT_BUTTON_DOWN)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.LEFTDOWN;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_LEFT_BUTTON_UP) == MouseButtons.MOUSE_LEFT_BUTTON_UP)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.LEFTUP;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_MIDDLE_BUTTON_DOWN) == MouseButtons.MOUSE_MIDDLE_BUTTON_DOWN)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.MIDDLEDOWN;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_MIDDLE_BUTTON_UP) == MouseButtons.MOUSE_MIDDLE_BUTTON_UP)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.MIDDLEUP;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_RIGHT_BUTTON_DOWN) == MouseButtons.MOUSE_RIGHT_BUTTON_DOWN)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.RIGHTDOWN;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_RIGHT_BUTTON_UP) == MouseButtons.MOUSE_RIGHT_BUTTON_UP)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.RIGHTUP;
			}

			// The swap runs before the X buttons are added, so it affects only the left and right
			// flags; middle and X buttons are untouched.
			if (Mouse.Settings.AreButtonsSwapped)
			{
				pmi.dwFlags = ConvertToSwappedMouseButtons(pmi.dwFlags);
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_XBUTTON1_DOWN) == MouseButtons.MOUSE_XBUTTON1_DOWN)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.XDOWN;
				pmi.mouseData |= (int)NativeEnums.MOUSEEXBUTTONFLAGS.MOUSEEVENTF_XBUTTON1;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_XBUTTON1_UP) == MouseButtons.MOUSE_XBUTTON1_UP)
			{
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.XUP;
				pmi.mouseData |= (int)NativeEnums.MOUSEEXBUTTONFLAGS.MOUSEEVENTF_XBUTTON1;
			}

			if (pmi.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XDOWN) || pmi.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XUP))
			{
				onInputCallback(pmi);

				// The fresh record drops dx, dy, the earlier flags and dwExtraInfo, so movement
				// and the left, middle and right buttons go out only once, in the first record.
				pmi = new NativeStructs.MOUSEINPUT();
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_XBUTTON2_DOWN) == MouseButtons.MOUSE_XBUTTON2_DOWN)
			{
				pmi.mouseData |= (int)NativeEnums.MOUSEEXBUTTONFLAGS.MOUSEEVENTF_XBUTTON2;
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.XDOWN;
			}

			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_XBUTTON2_UP) == MouseButtons.MOUSE_XBUTTON2_UP)
			{
				pmi.mouseData |= (int)NativeEnums.MOUSEEXBUTTONFLAGS.MOUSEEVENTF_XBUTTON2;
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.XUP;
			}

			if (pmi.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XDOWN) || pmi.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.XUP))
			{
				onInputCallback(pmi);

				pmi = new NativeStructs.MOUSEINPUT();
			}

			// Wheel data replaces mouseData outright. That is sound only because any X-button
			// record was emitted and reset above.
			if ((mid.ButtonInfo.ButtonFlags & MouseButtons.MOUSE_WHEEL) == MouseButtons.MOUSE_WHEEL)
			{
				pmi.mouseData = mid.ButtonInfo.ButtonData;
				pmi.dwFlags |= NativeEnums.MOUSEEVENTF.WHEEL;
			}

			// A packet with no movement, buttons or wheel yields no callback at all.
			if (pmi.dwFlags != 0)
			{
				onInputCallback(pmi);
			}
		}

		/// <summary>
		/// All four left/right bits are cleared, then each is set from the original flags on the
		/// opposite side, so two simultaneous flags both move. For example, LEFTDOWN|RIGHTUP|MOVE
		/// becomes RIGHTDOWN|LEFTUP|MOVE.
		/// </summary>
		static NativeEnums.MOUSEEVENTF ConvertToSwappedMouseButtons(NativeEnums.MOUSEEVENTF dwFlags)
		{
			NativeEnums.MOUSEEVENTF convertedFlags = dwFlags
				& ~NativeEnums.MOUSEEVENTF.LEFTDOWN
				& ~NativeEnums.MOUSEEVENTF.LEFTUP
				& ~NativeEnums.MOUSEEVENTF.RIGHTDOWN
				& ~NativeEnums.MOUSEEVENTF.RIGHTUP;

			if (dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.LEFTDOWN))
			{
				convertedFlags |= NativeEnums.MOUSEEVENTF.RIGHTDOWN;
			}

			if (dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.LEFTUP))
			{
				convertedFlags |= NativeEnums.MOUSEEVENTF.RIGHTUP;
			}

			if (dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.RIGHTDOWN))
			{
				convertedFlags |= NativeEnums.MOUSEEVENTF.LEFTDOWN;
			}

			if (dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.RIGHTUP))
			{
				convertedFlags |= NativeEnums.MOUSEEVENTF.LEFTUP;
			}

			return convertedFlags;
		}

		/// <summary>
		/// Each axis gets 1, 2 or 4, independently. With thresholds {6, 10, 2}, a move of 8 gives 2
		/// and a move of 12 gives 4. With {6, 10, 1}, a move of 12 stays at 2. A level of 0 in [2]
		/// keeps both axes at 1.
		/// </summary>
		private Vector GetMouseAcceleration(Vector mouseMotion)
		{
			var scale = new Vector(1, 1);

			var absX = Math.Abs(mouseMotion.X);
			var absY = Math.Abs(mouseMotion.Y);

			if (absX > accelerationThresholds[0] && accelerationThresholds[2] != 0)
			{
				scale.X = 2;
				if (absX > accelerationThresholds[1] && accelerationThresholds[2] == 2)
				{
					scale.X = 4;
				}
			}

			if (absY > accelerationThresholds[0] && accelerationThresholds[2] != 0)
			{
				scale.Y = 2;
				if (absY > accelerationThresholds[1] && accelerationThresholds[2] == 2)
				{
					scale.Y = 4;
				}
			}

			return scale;
		}

		/// <summary>
		/// A relative move adds PointerSpeed × delta × acceleration × ±1 to the current position;
		/// for example, speed 1.5, dx 4, acceleration 2 and inverted X give −12. Absolute moves
		/// treat dx and dy as 0–65535 fractions. Without VIRTUALDESK they map across the whole
		/// virtual screen: 32768 on 3840 pixels gives 1920. With it, they map into
		/// CursorDisplayBounds, optionally inverted, then offset: 32768 on a 1920-wide area at Left
		/// 1920 gives 2880.
		/// </summary>
		private Point GetUpdatedCursorPos(NativeStructs.MOUSEINPUT pmi)
		{
			var mousableArea = Mouse.Settings.CursorDisplayBounds;
			var newMousePos = Mouse.CursorPosition;

			if (pmi.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.MOVE))
			{
				if (!pmi.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.ABSOLUTE))
				{
					Vector scale = new Vector(1, 1);
					var v = new Vector(pmi.dx, pmi.dy);
					var posScale = new Vector()
					{
						X = Mouse.Settings.InvertXAxis ? -1 : 1,
						Y = Mouse.Settings.InvertYAxis ? -1 : 1
					};

					// Only calculate the amount of scaling we need if EPP is enabled
					if (Mouse.Settings.IsMouseAccelerationEnabled)
					{
						// Calculate any acceleration that we need to apply to the mouse move
						scale = GetMouseAcceleration(v);
					}

					// Apply our modifiers
					Vector upm = new Vector()
					{
						X = (Mouse.Settings.PointerSpeed * v.X * scale.X * posScale.X),
						Y = (Mouse.Settings.PointerSpeed * v.Y * scale.Y * posScale.Y)
					};

					// Update our cursor position
					newMousePos = Mouse.CursorPosition + upm;
				}
				else
				{
					if (!pmi.dwFlags.HasFlag(NativeEnums.MOUSEEVENTF.VIRTUALDESK))
					{
						// This branch applies neither the axis inversion nor the display-bounds
						// offset; the result is clamped below like the other cases.
						newMousePos.X = (pmi.dx * virtualScreenWidth) >> 16;
						newMousePos.Y = (pmi.dy * virtualScreenHeight) >> 16;
					}
					else
					{
						if (Mouse.Settings.InvertXAxis)
						{
							// percentage of total width/height on display mapped to 16 bit value where 16 bits represents 100%
							// 100 - percent of mouse's position to invert it horizontally
							pmi.dx = (65535 - (pmi.dx));
						}

						if (Mouse.Settings.InvertYAxis)
						{
							pmi.dy = (65535 - (pmi.dy));
						}

						// get actual mouse coordinates wrt display
						newMousePos.X = (int)(pmi.dx * mousableArea.Width) >> 16;
						newMousePos.Y = (int)(pmi.dy * mousableArea.Height) >> 16;

						//get mouse coordinates on entire desktop
						newMousePos.X = mousableArea.Left + newMousePos.X;
						newMousePos.Y = mousableArea.Top + newMousePos.Y;
					}
				}

				// Determine whether we are outside of our bounding box and clamp us to the edge of it if we are.
				newMousePos = ClampToRectangle(newMousePos, mousableArea);
				// Set our tracked mouse cursor position to our updated one
				return newMousePos;
			}

			// Records without MOVE, such as button or wheel records, leave the position unchanged
			// and skip clamping.
			return newMousePos;
		}

		/// <summary>
		/// A point outside the rectangle is moved to one unit inside the crossed edge, while a
		/// point exactly on an edge is kept. For a 0–1920 width, X −5 becomes 1, 2000 becomes 1919
		/// and 1920 stays 1920.
		/// </summary>
		private static Point ClampToRectangle(Point point, Rect rect)
		{
			// Copy original point - this function does not edit it.
			var newPoint = new Point(point.X, point.Y);

			if (point.X < rect.Left)
			{
				newPoint.X = rect.Left + 1;
			}

			if (point.X > rect.Right)
			{
				newPoint.X = rect.Right - 1;
			}

			if (point.Y < rect.Top)
			{
				newPoint.Y = rect.Top + 1;
			}

			if (point.Y > rect.Bottom)
			{
				newPoint.Y = rect.Bottom - 1;
			}

			return newPoint;
		}

		#region IDisposable
		/// <summary>
		/// Disposing the timer stops the reports. A callback already running catches the
		/// ObjectDisposedException thrown when it tries to re-arm.
		/// </summary>
		public void Dispose()
		{
			metricsTimer.Dispose();
		}
		#endregion
	}
}
