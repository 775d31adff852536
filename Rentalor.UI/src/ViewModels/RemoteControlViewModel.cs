/*
 * Empty screen with no state or behaviour of its own.
 */
using Caliburn.Micro;

namespace Rentalor.UI.ViewModels
{
    internal class RemoteControlViewModel : Screen
    {
        public RemoteControlViewModel()
        {
        }
    }
}
