/*
 * Code-behind of the remote control view, built from its XAML layout.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class RemoteControlView : UserControl
    {
        public RemoteControlView()
        {
            this.InitializeComponent();
        }
    }
}
