/*
 * Fakes a mouse by raising one relative movement per second, with X and Y each drawn from -4 to 4
 * and every other record field left zero. Input starts with StartReadingAsync and stops only when
 * Dispose releases the timer, since StopReading does nothing.
 */
using Rentalor.UI.Win32;
using System;
using System.Windows;
using System.Windows.Automation;

namespace Rentalor.UI.Devices.Mice
{
    /// <summary>
    /// An implementation of IInputSource that randomly generates mouse input.
    /// </summary>
    class TestMouseInputSource: IInputSource<MouseInputDataEventArgs>, IDisposable
    {
        System.Timers.Timer timer;

        public TestMouseInputSource()
        {
            timer = new System.Timers.Timer(1000);

            timer.Elapsed += Timer_Elapsed;
        }

        void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A fresh generator is seeded from the high-resolution timestamp on every tick.
            Random rand = new Random((int)System.Diagnostics.Stopwatch.GetTimestamp());
            int x = rand.Next(-4, 5);
            int y = rand.Next(-4, 5);
            
            InputAvailable?.Invoke(this, new MouseInputDataEventArgs(new NativeStructs.MOUSE_INPUT_DATA
            {
                LastX = x,
                LastY = y
            }));
        }

        /// <summary>
        /// Raised on a thread-pool thread, where System.Timers.Timer runs its Elapsed handler.
        /// </summary>
        public event EventHandler<MouseInputDataEventArgs> InputAvailable;

        public void Dispose()
        {
            StopReading();

            if (timer != null)
            {
                timer.Dispose();
            }            
        }

        public void StartReadingAsync()
        {
            timer.Start();
        }

        public void StopReading()
        {            
        }
    }    
}
