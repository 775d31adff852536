/*
 * Builds the mouse list when Initialize runs. Each enumerated mouse reuses persisted settings
 * matched by device path, otherwise it gets defaults spanning all displays. Each is then wired to
 * a driver input source and processor, and starts reading. Keyboards are paired with mice by
 * enumeration order. Any settings property change saves the physical mice to the store, and
 * Dispose stops the readers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rentalor.Devices;
using Rentalor.UI.Devices.Keyboards;
using Rentalor.UI.Devices.Mice;

namespace Rentalor.UI.Devices
{
	public sealed class MouseManager : IMouseManager
    {
		public MouseManager(
			IDeviceEnumerator deviceEnumerator,
			IMouseCollectionStore store)
		{
			DeviceEnumerator = deviceEnumerator;
			DeviceCollectionStore = store;

            Mice = new List<Mouse>();
        }

        public List<Mouse> Mice { get; private set; }
		private IDeviceEnumerator DeviceEnumerator { get; set; }
		private IMouseCollectionStore DeviceCollectionStore { get; set; }

		public void Initialize()
		{
            // Load existing mouse settings from file.
            var persistedMice = DeviceCollectionStore.Retrieve();

            // Enumerate plugged in devices and create a list of Mouse view model objects.
            var presentMice = DeviceEnumerator.EnumerateRentalorDevices(DeviceType.Mouse);
            var presentKeyboards = DeviceEnumerator.EnumerateRentalorDevices(DeviceType.Keyboard);

            var keyboardEnumerator = presentKeyboards.GetEnumerator();
			foreach (var presentMouseInfo in presentMice)
			{
				PhysicalMouse mouse = null;

				// Check for existing settings
				var persistedMouse = persistedMice.Where(m => m.DeviceInfo.DevicePath == presentMouseInfo.DevicePath).FirstOrDefault();
				if (persistedMouse != null)
				{
					mouse = new PhysicalMouse(presentMouseInfo, persistedMouse.Settings);
				}
				else
				{
					mouse = new PhysicalMouse(presentMouseInfo, new MouseSettings(Display.AllDisplays.ToList()));
				}

				// Setting up the input source for the new mouse object
				mouse.InputSource = new MouseDriverInputSource(mouse.DeviceInfo.DriverInterfacePath);
				// Must follow the InputSource assignment, because the constructor subscribes to
				// it, and precede StartReadingAsync so no packets arrive unhandled.
				new MouseInputProcessor(mouse);
				mouse.InputSource.StartReadingAsync();

				// The n-th mouse gets the n-th keyboard. MoveNext's result is not checked; the
				// null test on Current decides whether this mouse gets one.
				keyboardEnumerator.MoveNext();
				var keyboardInfo = keyboardEnumerator.Current;
				if (keyboardInfo != null) {
					// Keyboard settings start fresh each time; Save writes only mice.
					var keyboard = new PhysicalKeyboard(keyboardInfo, new KeyboardSettings());
					keyboard.Mouse = mouse;
					keyboard.InputSource = new KeyboardDriverInputSource(keyboard.DeviceInfo.DriverInterfacePath);
					new KeyboardInputProcessor(keyboard);
					keyboard.InputSource.StartReadingAsync();
					mouse.Keyboard = keyboard;
				}

				Add(mouse);
			}
		}

		public void Save()
		{
			// Only PhysicalMouse entries are written; other Mouse kinds in the list are filtered
			// out.
			DeviceCollectionStore.Put(Mice.Where(m => m is PhysicalMouse).Cast<PhysicalMouse>().ToList());
		}

        private void Add(Mouse mouse)
        {
			// Every single settings property change rewrites the whole file through the store.
			mouse.Settings.PropertyChanged += (o, e) =>
			{
				Save();
			};

            Mice.Add(mouse);
        }

        #region IDisposable
        /// <summary>
        /// Stops every mouse's reader and its paired keyboard's.
        /// </summary>
        public void Dispose()
		{
			foreach(var mouse in Mice)
			{
				mouse.InputSource?.StopReading();
				(mouse as PhysicalMouse)?.Keyboard?.InputSource?.StopReading();
			}
		}
		#endregion
	}
}
