/*
 * Window whose native handle is passed to the shared window helpers once the handle exists.
 */
using System.Windows;
using System.Windows.Interop;
using Rentalor.Common;

namespace Rentalor.UI.Views
{
    public partial class CursorView : Window
    {
        public CursorView()
        {
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // OnSourceInitialized is the earliest point where the window has an HWND, which is why
            // these calls are not in the constructor.
            var hwnd = new WindowInteropHelper(this).Handle;
            UIMethods.SetWindowTransparent(hwnd);
            UIMethods.HideMinMaxButtons(hwnd);
        }
    }
}
