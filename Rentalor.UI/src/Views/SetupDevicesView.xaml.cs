/*
 * Code-behind for the device setup control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class SetupDevicesView : UserControl
    {
        public SetupDevicesView()
        {
            this.InitializeComponent();
        }
    }
}
