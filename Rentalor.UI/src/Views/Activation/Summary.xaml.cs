using System.Windows.Controls;

namespace Rentalor.UI.Views.Activation
{
    public partial class Summary : UserControl
    {
        /// <summary>
        /// View of the activation state; its layout lives in the XAML.
        /// </summary>
        public Summary()
        {
            this.InitializeComponent();
        }
    }
}
