/*
 * Window that hosts a tray icon and disposes that icon when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;

namespace Rentalor.UI.Views
{
    public sealed partial class NotifyIconView : Window, IDisposable
    {
        public NotifyIconView()
        {
            this.InitializeComponent();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            Dispose();
            base.OnClosed(e);
        }

        public void Dispose()
        {
            // The as cast yields null if the content is not a TaskbarIcon, and in that case
            // nothing is disposed.
            var icon = SystemTrayIcon.Content as TaskbarIcon;

            icon?.Dispose();
        }
    }
}
