/*
 * Code-behind of the colour selection view, built from its XAML layout.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views
{
    public partial class ColorSelectionView : UserControl
    {
        public ColorSelectionView()
        {
            this.InitializeComponent();
        }
    }
}
