// Stand-in for Caliburn.Micro 3's Execute: runs work on the UI dispatcher.
using System;
using System.Windows;

namespace Caliburn.Micro
{
    public static class Execute
    {
        /// <summary>
        /// Runs the action at once on the UI thread, or there and waits for it from any other.
        /// </summary>
        public static void OnUIThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
