using System;
using System.Collections.Generic;
using Rentalor.UI.Devices.Mice;

namespace Rentalor.UI.Devices
{
    /// <summary>
    /// The mice that the program gives a cursor of their own, started by Initialize.
    /// </summary>
    public interface IMouseManager : IDisposable
    {
        List<Mouse> Mice { get; }

        void Initialize();
    }
}
