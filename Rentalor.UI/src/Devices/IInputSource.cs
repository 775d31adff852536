using System;

namespace Rentalor.UI.Devices
{
    /// <summary>
    /// Reads a device's input and raises InputAvailable for each record.
    /// </summary>
    public interface IInputSource<T> where T : EventArgs
    {
        event EventHandler<T> InputAvailable;

        void StartReadingAsync();

        void StopReading();
    }
}
