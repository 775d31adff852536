using System.Collections.Generic;
using System.Linq;
using Rentalor.Devices;
using Rentalor.UI.Devices.Mice;

namespace Rentalor.UI.Devices
{
	/// <summary>
	/// Manager with two fake mice that have empty device info and settings spanning the PC's
	/// displays, for running without the driver.
	/// </summary>
	internal class TestMouseManager : IMouseManager
	{
		public TestMouseManager()
		{
			Mice = new List<Mouse>() { new PhysicalMouse(new DeviceInfo(), new MouseSettings(Display.AllDisplays.ToList())), new PhysicalMouse(new DeviceInfo(), new MouseSettings(Display.AllDisplays.ToList())) };
		}

		public List<Mouse> Mice { get; set; }

		public void Dispose()
		{
			// The test sources' timers run until they are disposed.
			foreach (var mouse in Mice)
			{
				(mouse.InputSource as TestMouseInputSource)?.Dispose();
			}
		}

		public void Initialize()
		{
			foreach (var mouse in Mice)
			{
				// The test source becomes the mouse's InputSource, which the processor subscribes to.
				mouse.InputSource = new TestMouseInputSource();
				new MouseInputProcessor(mouse);
				mouse.InputSource.StartReadingAsync();
			}
		}
	}
}
