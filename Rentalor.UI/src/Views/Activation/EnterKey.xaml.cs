/*
 * Code-behind for the product key entry control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Rentalor.UI.Views.Activation
{
    public partial class EnterKey : UserControl
    {
        public EnterKey()
        {
            this.InitializeComponent();
        }
    }
}
