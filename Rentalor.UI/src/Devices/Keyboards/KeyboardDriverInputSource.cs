/*
 * Reads raw keyboard records from a driver device and raises InputAvailable once per record.
 * StartReadingAsync runs the whole lifetime on a background task: open the device exclusively,
 * send an attach control code, read batches of up to ten records until cancelled or a short read,
 * and send a detach code on the way out. StopReading cancels the shared token and waits for that
 * task. Failures inside the task end the task rather than throwing to the caller of
 * StartReadingAsync.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using Rentalor.UI.Win32;

namespace Rentalor.UI.Devices.Keyboards
{
    /// <summary>
    /// An implementation of IInputSource that reads keyboard input data from
    /// a Symbiosis driver interface device.
    /// </summary>
    class KeyboardDriverInputSource: IInputSource<KeyboardInputDataEventArgs>
    {
        /// <summary>
        /// Raised on the background read task, once for each record in a batch.
        /// </summary>
        public event EventHandler<KeyboardInputDataEventArgs> InputAvailable;

        public KeyboardDriverInputSource(string driverInterfaceDevicePath)
        {
            DevicePath = driverInterfaceDevicePath;
            // Created once per instance, so after StopReading has cancelled it, a later start
            // would attach and detach without reading.
            CancelTokenSource = new CancellationTokenSource();
        }
        
        string DevicePath { get; set; }
        
        CancellationTokenSource CancelTokenSource { get; set; }
        
        Task ReadTask { get; set; }

        /// <summary>
        /// Starts the asynchronous read loop.
        /// This method will return immediately after starting the read.
        /// </summary>
        public void StartReadingAsync()
        {            
            ReadTask = Task.Run(async () =>
            {
                uint rx;
                // FileShare.None requests exclusive access, so another open of the same path fails
                // while this handle is held.
                SafeFileHandle hDevice = NativeMethods.IO.CreateFile(DevicePath, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.Open, (int)NativeEnums.FileAttribute.GenericWrite, IntPtr.Zero);
                if (hDevice.IsInvalid)
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }

                // Nothing is read until this attach succeeds.
                if (!NativeMethods.IO.DeviceIoControl(hDevice, NativeMethods.IOCTL.PIKBD_ATTACH, IntPtr.Zero, 0, IntPtr.Zero, 0, out rx, IntPtr.Zero))
                {
                    // The handle is closed first, so the device can be opened again.
                    int hr = Marshal.GetHRForLastWin32Error();
                    hDevice.Dispose();
                    Marshal.ThrowExceptionForHR(hr);
                }

                int inputDataSize = Marshal.SizeOf<NativeStructs.KEYBOARD_INPUT_DATA>();

                CancellationToken cancelToken = CancelTokenSource.Token;
                // Room for ten records per read; a read returning two and a half records' worth of
                // bytes yields two structs and the partial tail is dropped.
                byte[] buffer = new byte[inputDataSize * 10];
                // Disposing this stream at the end of the block also closes the device handle; the
                // detach in the finally below runs before that.
                using (FileStream stream = new FileStream(hDevice, FileAccess.Read, buffer.Length, true))
                {
                    try
                    {
                        stream.Flush();

                        while (!cancelToken.IsCancellationRequested)
                        {
                            int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cancelToken);
                            // A read shorter than one record, including a zero-byte read, ends the
                            // loop and goes on to detach.
                            if (bytesRead > 0 && bytesRead >= inputDataSize)
                            {
                                int structsRead = bytesRead / inputDataSize;
                                // The buffer is pinned only while records are marshalled out, so
                                // its address stays fixed for PtrToStructure, and it is freed even
                                // if a handler throws.
                                GCHandle pinnedBufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                                try
                                {
                                    for (int i = 0; i < structsRead; i++)
                                    {
                                        // Record i starts i * inputDataSize bytes into the buffer.
                                        NativeStructs.KEYBOARD_INPUT_DATA inputData = (NativeStructs.KEYBOARD_INPUT_DATA)Marshal.PtrToStructure(pinnedBufferHandle.AddrOfPinnedObject() + i * inputDataSize, typeof(NativeStructs.KEYBOARD_INPUT_DATA));
                                        // Handlers run synchronously, so the next read waits until
                                        // every record of this batch has been handled.
                                        OnInputAvailable(inputData);
                                    }
                                }
                                finally
                                {
                                    pinnedBufferHandle.Free();
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex) when (ex is TaskCanceledException || ex is OperationCanceledException)
                    {
                        // Ignore
                    }
                    finally
                    {
                        // Detach runs on every exit from the loop, whether normal, cancelled or
                        // after a handler exception; if it fails, its exception replaces any one
                        // already propagating.
                        if (!NativeMethods.IO.DeviceIoControl(hDevice, NativeMethods.IOCTL.PIKBD_DETACH, IntPtr.Zero, 0, IntPtr.Zero, 0, out rx, IntPtr.Zero))
                        {                           
                            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                        }
                    }
                }
            });
        }

        void OnInputAvailable(NativeStructs.KEYBOARD_INPUT_DATA inputData)
        {
            InputAvailable?.Invoke(this, new KeyboardInputDataEventArgs(inputData));
        }

        /// <summary>
        /// Asynchronously signals the input source to stop reading.
        /// This method will return immediately after starting the stop action.
        /// </summary>
        public void StopReading()
        {
            CancelTokenSource.Cancel();
            // Blocks the caller until the read task ends or five seconds pass; if the task
            // faulted, Wait rethrows the failure wrapped in an AggregateException.
            ReadTask?.Wait(TimeSpan.FromSeconds(5));
        }
    }
}
