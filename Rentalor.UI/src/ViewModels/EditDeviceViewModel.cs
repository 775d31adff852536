/*
 * Edits one mouse's settings. An EditDeviceMessage loads the device into a screen-selection child
 * view model and a colour-selection child view model. Later changes in those children are written
 * straight back to the device's settings. The isBusy flag blocks screen write-back while a device
 * loads and before any device has arrived. GoBack publishes DoneEditingDeviceMessage so the
 * surrounding conductor can return to the device list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Rentalor.UI.ViewModels.Messages;

namespace Rentalor.UI.ViewModels
{
    internal class EditDeviceViewModel : Screen, IHandle<EditDeviceMessage>
    {
        /// <summary>
        /// Starts true because Device stays null until the first Handle call, so screen changes
        /// made before then are ignored.
        /// </summary>
        private bool isBusy = true;

        private IEventAggregator EventAggregator { get; set; }

        public ScreenSelectionViewModel ScreenSelection { get; set; }

        public ColorSelectionViewModel ColorSelection { get; set; }

        public Devices.Mice.Mouse Device { get; set; }

        public EditDeviceViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            EventAggregator.Subscribe(this);
            ScreenSelection = new ScreenSelectionViewModel();
            ColorSelection = new ColorSelectionViewModel();
            ColorSelection.PropertyChanged += ColorSelection_PropertyChanged;
            ScreenSelection.PropertyChanged += ScreenSelection_PropertyChanged;
        }

        private void ScreenSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ScreenSelectionViewModel.SelectedDisplays) && !isBusy)
            {
                // SelectedDisplays builds a new list on each read, so the device receives its own
                // list of the current selection.
                Device.Settings.SelectedDisplays = ScreenSelection.SelectedDisplays;
            }
        }

        private void ColorSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Not guarded by isBusy: Handle's colour assignment writes back into Device.Settings.
            // If no palette colour matches, SelectedColor becomes null and the saved colour stays.
            if (e.PropertyName == nameof(ColorSelectionViewModel.SelectedColor) && ColorSelection.SelectedColor != null)
            {
                Device.Settings.CursorColor = ColorSelection.SelectedColor.Color;
            }
        }

        public void Handle(EditDeviceMessage message)
        {
            isBusy = true;
            Device = message.Device;
            // Matches by Color value rather than by brush, so a saved colour equal to a palette
            // entry selects that entry's brush.
            ColorSelection.SelectedColor = ColorSelection.Colors.Where(b => b.Color == Device.Settings.CursorColor).FirstOrDefault();
            // Every screen is set from the edited device's displays, so a previously edited
            // device's selection does not carry over.
            foreach (var screen in ScreenSelection.AllScreens)
            {
                // Displays are matched by Bounds, so a saved display selects whichever current
                // screen has the same rectangle.
                screen.IsSelected = Device.Settings.SelectedDisplays.Any(settingsDisplay => settingsDisplay.Bounds == screen.Bounds);
            }
            // Cleared only after all screens are set, so the IsSelected changes above cannot
            // overwrite the device's saved displays with a half-built selection.
            isBusy = false;
        }

        public void GoBack()
        {
            App.Telemetry.TrackEvent("EditDeviceGoBackClicked");
            EventAggregator.PublishOnUIThread(new DoneEditingDeviceMessage());
        }

        protected override void OnViewReady(object view)
        {
            App.Telemetry.TrackPageView(view.ToString());
            base.OnViewReady(view);
        }
    }
}
