/*
 * Shell window that calls the shared system-menu helper once its native window has been created.
 */
using System.Windows;
using Rentalor.Common;

namespace Rentalor.UI.Views
{
    public partial class DashboardShellView : Window
    {
        public DashboardShellView()
        {
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            UIMethods.HideSystemMenu(this);
        }
    }
}
