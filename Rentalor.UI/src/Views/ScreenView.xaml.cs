/*
 * Code-behind of the screen view, built from its XAML layout.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class ScreenView : UserControl
    {
        public ScreenView()
        {
            this.InitializeComponent();
        }
    }
}
