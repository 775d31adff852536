/*
 * Conducts between the device list and the device editor, keeping one of them active. An
 * EditDeviceMessage activates the editor, which receives the same message to load its device.
 * DoneEditingDeviceMessage deactivates the current screen without closing it and reactivates the
 * list. The list is also activated whenever this conductor itself is activated.
 */
using Caliburn.Micro;
using Rentalor.UI.ViewModels.Messages;

namespace Rentalor.UI.ViewModels
{
    internal class MyDevicesViewModel : Conductor<IScreen>.Collection.OneActive, IHandle<EditDeviceMessage>, IHandle<DoneEditingDeviceMessage>
    {
        private MyDevicesListViewModel devicesListViewModel;
        private EditDeviceViewModel editDeviceViewModel;

        public MyDevicesViewModel(IEventAggregator eventAggregator, MyDevicesListViewModel devicesListViewModel, EditDeviceViewModel editDeviceViewModel)
        {
            EventAggregator = eventAggregator;
            EventAggregator.Subscribe(this);
            this.devicesListViewModel = devicesListViewModel;
            this.editDeviceViewModel = editDeviceViewModel;
        }

        public IEventAggregator EventAggregator { get; set; }

        public void Handle(DoneEditingDeviceMessage message)
        {
            // Passing false deactivates without closing, so the same editor instance is reused for
            // the next device.
            DeactivateItem(ActiveItem, false);
            ActivateItem(devicesListViewModel);
        }

        public void Handle(EditDeviceMessage message)
        {
            ActivateItem(editDeviceViewModel);
        }

        protected override void OnViewReady(object view)
        {
            App.Telemetry.TrackPageView(view.ToString());
            base.OnViewReady(view);
        }

        protected override void OnActivate()
        {
            ActivateItem(devicesListViewModel);
        }
    }
}
