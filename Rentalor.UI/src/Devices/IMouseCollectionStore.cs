using System.Collections.Generic;
using Rentalor.UI.Devices.Mice;

namespace Rentalor.UI.Devices
{
    /// <summary>
    /// Keeps the settings of the mice.
    /// </summary>
    public interface IMouseCollectionStore
    {
        IReadOnlyCollection<PhysicalMouse> Retrieve();

        void Put(List<PhysicalMouse> collection);

        void Destroy();
    }
}
