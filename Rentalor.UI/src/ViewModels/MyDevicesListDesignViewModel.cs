/*
 * Design-time data source that gives the device list view a DeviceList filled with three sample
 * physical mice, each with its own cursor colour, so the layout can be previewed without real
 * devices.
 */
using System.Windows.Media;
using Rentalor.UI.Devices.Mice;

namespace Rentalor.UI.ViewModels
{
    // Designer class
    internal class MyDevicesListDesignViewModel
    {
        public MyDevicesListDesignViewModel()
        {
            Caliburn.Micro.BindableCollection<Mouse> demoMiceList = new Caliburn.Micro.BindableCollection<Mouse>();
            demoMiceList.Add(new PhysicalMouse(new Rentalor.Devices.DeviceInfo { Description = "Mouse 0" }, new MouseSettings { CursorColor = Colors.Red }));
            demoMiceList.Add(new PhysicalMouse(new Rentalor.Devices.DeviceInfo { Description = "Mouse 1" }, new MouseSettings { CursorColor = Colors.Blue }));
            demoMiceList.Add(new PhysicalMouse(new Rentalor.Devices.DeviceInfo { Description = "Mouse 2" }, new MouseSettings { CursorColor = Colors.Green }));
            DeviceList = demoMiceList;
        }

        public Caliburn.Micro.IObservableCollection<Mouse> DeviceList { get; private set; }
    }
}
