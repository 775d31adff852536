/*
 * Code-behind for the device list control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class MyDevicesListView : UserControl
    {
        public MyDevicesListView()
        {
            this.InitializeComponent();
        }
    }
}
