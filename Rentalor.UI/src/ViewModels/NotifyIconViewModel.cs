/*
 * Backs the system tray icon. Its menu actions show the dashboard window or shut the application
 * down, and an UpdateInstalledMessage raises a balloon tip asking for a restart. On activation the
 * dashboard is shown when the user configuration asks for the welcome screen.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using Rentalor.UI.ViewModels.Messages;
using Rentalor.UI.Views;

namespace Rentalor.UI.ViewModels
{
    internal class NotifyIconViewModel : Screen, IHandle<UpdateInstalledMessage>
    {
        private DashboardShellViewModel dashboardShellViewModel;
        public NotifyIconViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, DashboardShellViewModel dashboardShellViewModel, IUserConfigProvider config)
        {
            this.dashboardShellViewModel = dashboardShellViewModel;
            Config = config;
            WindowManager = windowManager;
            eventAggregator.Subscribe(this);
        }

        private IWindowManager WindowManager { get; set; }

        private IUserConfigProvider Config { get; set; }

        public void ShowDashboard()
        {
            App.Telemetry.TrackEvent("NotifyIconMenuShowDashboardClicked");

            WindowManager.ShowWindow(dashboardShellViewModel);
        }

        public void ExitApplication()
        {
            App.Telemetry.TrackEvent("NotifyIconMenuExitApplicationClicked");

            Application.Current.Shutdown();
        }

        protected override void OnActivate()
        {
            // ShowWelcomeScreen is only read here; this class never changes it.
            if (Config.ShowWelcomeScreen)
            {
                WindowManager.ShowWindow(dashboardShellViewModel);
            }
        }

        /// <summary>
        /// The attached view must be a NotifyIconView whose SystemTrayIcon content is a TaskbarIcon
        /// for this cast chain to reach ShowBalloonTip.
        /// </summary>
        public void Handle(UpdateInstalledMessage message)
        {
            // In theory we should also hide the notification once the user opens the settings dialog, but it's good to
            // remind them that the update hasn't been applied yet.
            ((GetView() as NotifyIconView).SystemTrayIcon.Content as Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)
                .ShowBalloonTip(Properties.Resources.BalloonNewVersionInstalled, Properties.Resources.BalloonRestartToApply, Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
        }
    }
}
