/*
 * Code-behind of the error dialog's view, built from its XAML layout.
 */
using System.Windows.Controls;

namespace Rentalor.Common.Views
{
    public partial class ErrorDialogView : UserControl
    {
        public ErrorDialogView()
        {
            this.InitializeComponent();
        }
    }
}
