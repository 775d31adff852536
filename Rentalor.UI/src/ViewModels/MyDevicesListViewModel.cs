/*
 * Shows the mice known to the mouse manager. When one is chosen, it publishes an EditDeviceMessage
 * carrying that mouse on the UI thread so the edit screen can load it. DeviceList is filled from
 * the manager's Mice once, at construction.
 */
using Caliburn.Micro;
using Rentalor.UI.Devices;
using Rentalor.UI.Devices.Mice;
using Rentalor.UI.ViewModels;
using Rentalor.UI.ViewModels.Messages;

namespace Rentalor.UI.ViewModels
{
    internal class MyDevicesListViewModel : Screen
    {
        public MyDevicesListViewModel(IMouseManager devices, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            EventAggregator.Subscribe(this);
            DeviceCollection = devices;
            DeviceList = new BindableCollection<Mouse>(DeviceCollection.Mice);
        }

        private IEventAggregator EventAggregator { get; set; }

        // Keeping our own reference is for the myDevicesListDesignViewModel. If that wasn't necessary, I would just access Devices.List directly.
        private IMouseManager DeviceCollection { get; set; }

        public IObservableCollection<Mouse> DeviceList { get; private set; }

        public void EditDevice(Mouse selectedMouse)
        {
            App.Telemetry.TrackEvent("EditDeviceClicked");
            // Both MyDevicesViewModel and EditDeviceViewModel handle this message: the first
            // switches screens and the second loads the device.
            EventAggregator.PublishOnUIThread(new EditDeviceMessage { Device = selectedMouse });
        }


        protected override void OnViewReady(object view)
        {
            App.Telemetry.TrackPageView(view.ToString());
            base.OnViewReady(view);
        }
    }
}
