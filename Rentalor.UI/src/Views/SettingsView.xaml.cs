/*
 * Code-behind of the settings view, built from its XAML layout.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            this.InitializeComponent();
        }
    }
}
