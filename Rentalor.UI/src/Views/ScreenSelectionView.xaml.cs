/*
 * Code-behind for the screen selection control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class ScreenSelectionView : UserControl
    {
        public ScreenSelectionView()
        {
            this.InitializeComponent();
        }
    }
}
