/*
 * Code-behind of the device editing view, built from its XAML layout.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class EditDeviceView : UserControl
    {
        public EditDeviceView()
        {
            this.InitializeComponent();
        }
    }
}
