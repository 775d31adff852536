// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon and BalloonIcon: the members that Rentalor
// calls, handing on to H.NotifyIcon.Wpf, which does that work.
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error,
    }

    /// <summary>
    /// The tray icon; Dispose is H.NotifyIcon's own.
    /// </summary>
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            var icon = symbol == BalloonIcon.Info ? NotificationIcon.Info
                : symbol == BalloonIcon.Warning ? NotificationIcon.Warning
                : symbol == BalloonIcon.Error ? NotificationIcon.Error
                : NotificationIcon.None;
            ShowNotification(title, message, icon);
        }
    }
}
