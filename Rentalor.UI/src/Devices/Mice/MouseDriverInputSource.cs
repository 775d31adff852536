using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using System.IO;
using Rentalor.UI.Win32;

namespace Rentalor.UI.Devices.Mice
{
	internal class MouseDriverInputSource : IInputSource<MouseInputDataEventArgs>
    {
        public event EventHandler<MouseInputDataEventArgs> InputAvailable;

		private string DevicePath { get; set; }
		private CancellationTokenSource CancelTokenSource { get; set; }
		private Task ReadTask { get; set; }

		public MouseDriverInputSource(string driverInterfaceDevicePath)
        {
			DevicePath = driverInterfaceDevicePath;
			CancelTokenSource = new CancellationTokenSource();
		}

		public void StartReadingAsync()
		{
			ReadTask = Task.Run(async () =>
			{
				uint dwBytesReturned = 0;

				// Open a handle to device driver.
				var hDevice = NativeMethods.IO.CreateFile(
					DevicePath,
					FileAccess.ReadWrite,
					FileShare.None,
					IntPtr.Zero,
					FileMode.Open,
					(uint)NativeEnums.FileFlagEnums.FILE_FLAG_OVERLAPPED,
					IntPtr.Zero);
				if (hDevice.IsInvalid)
				{
					Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
				}

				// Tell driver to start sending input data events by using DeviceIoControl.
				if (!NativeMethods.IO.DeviceIoControl(
					hDevice,
					NativeMethods.IOCTL.PIMOU_ATTACH,
					IntPtr.Zero,
					0,
					IntPtr.Zero,
					0,
					out dwBytesReturned,
					IntPtr.Zero))
				{
					// The handle is closed first, so the device can be opened again.
					int hr = Marshal.GetHRForLastWin32Error();
					hDevice.Dispose();
					Marshal.ThrowExceptionForHR(hr);
				}

				// Read mouse input data packet from driver.
				int inputDataSize = Marshal.SizeOf(typeof(NativeStructs.MOUSE_INPUT_DATA));
				var cancelToken = CancelTokenSource.Token;

				var buffer = new byte[inputDataSize * 10];
				using (var stream = new FileStream(
					hDevice,
					FileAccess.Read,
					buffer.Length,
					true))
				{
					try
					{
						stream.Flush();

						while (!cancelToken.IsCancellationRequested)
						{
							int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cancelToken);
							if (bytesRead <= 0 || bytesRead < inputDataSize)
							{
								break;
							}

							int numStructRead = (bytesRead / inputDataSize);
							GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
							try
							{
								for (int index = 0; index < numStructRead; index++)
								{
									NativeStructs.MOUSE_INPUT_DATA mid =
										(NativeStructs.MOUSE_INPUT_DATA)Marshal.PtrToStructure(
										pinnedBuffer.AddrOfPinnedObject() + (index * inputDataSize),
										typeof(NativeStructs.MOUSE_INPUT_DATA));
									OnInputAvailable(mid);
								}
							}
							finally
							{
								pinnedBuffer.Free();
							}
						}
					}
					catch (Exception ex) when (ex is TaskCanceledException || ex is OperationCanceledException)
					{

					}
					finally
					{
						// Tell driver to stop sending input data events by using DeviceIoControl.
						if (!NativeMethods.IO.DeviceIoControl(
									hDevice,
									NativeMethods.IOCTL.PIMOU_DETACH,
									IntPtr.Zero,
									0,
									IntPtr.Zero,
									0,
									out dwBytesReturned,
									IntPtr.Zero))
						{
							Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
						}
					}
				}
			});
		}

		private void OnInputAvailable(NativeStructs.MOUSE_INPUT_DATA inputData)
		{
#if DEBUG
			Debug.WriteLine(inputData.ToString());
#endif
			InputAvailable?.Invoke(this, new MouseInputDataEventArgs(inputData));
		}

		public void StopReading()
		{
			CancelTokenSource.Cancel();
			ReadTask?.Wait(TimeSpan.FromSeconds(5));
		}
	}

    internal class MouseInputDataEventArgs : EventArgs
    {
        public MouseInputDataEventArgs(NativeStructs.MOUSE_INPUT_DATA mid)
        {
            Data = mid;
        }

        internal NativeStructs.MOUSE_INPUT_DATA Data { get; private set; }
    }
}
