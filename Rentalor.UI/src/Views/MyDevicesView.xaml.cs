/*
 * Code-behind for the devices control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class MyDevicesView : UserControl
    {
        public MyDevicesView()
        {
            this.InitializeComponent();
        }
    }
}
