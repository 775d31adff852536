/*
 * Supplies real operating-system processes behind the IProcessFactory seam. Create wraps a new
 * System.Diagnostics.Process in SystemProcess.
 */
using System;
using System.Diagnostics;

namespace Rentalor.Devices.DriverManagement
{
    public class SystemProcessFactory : IProcessFactory
    {
        public IProcess Create()
        {
            return new SystemProcess(new Process());
        }

        /// <summary>
        /// Forwards each IProcess member straight to the wrapped Process. Dispose releases it, and
        /// it is skipped if Process is null.
        /// </summary>
        private class SystemProcess : IProcess, IDisposable
        {
            public SystemProcess(Process process)
            {
                this.Process = process;
            }

            public Process Process { get; set; }

            public int ExitCode => Process.ExitCode;

            public ProcessStartInfo StartInfo
            {
                get => Process.StartInfo;
                set => Process.StartInfo = value;
            }

            public bool Start()
            {
                return Process.Start();
            }

            public void WaitForExit()
            {
                Process.WaitForExit();
            }

            public void Dispose()
            {
                Process?.Dispose();
            }
        }
    }
}
