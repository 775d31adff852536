using System;
using System.Collections.Generic;
using System.Diagnostics;
using Caliburn.Micro;
using Rentalor.UI.Devices.Mice;
using Rentalor.UI.Views;
using NLog;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Rentalor.UI.ViewModels
{
    [SuppressMessage("Maintainability", "CA1724:Namenskonflikt mit der Namespace-Datei unter 'ViewModels'.", Justification = "Makes usage more easily.")]
    internal class SettingsViewModel : Screen
    {
        private static Logger Log = LogManager.GetCurrentClassLogger();

        public SettingsViewModel(IUserConfigProvider config, ActivationViewModel activationView)
        {
            var appAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Read once from the executing assembly's file; BuildVersion and ProductCopyright
            // return fields of this snapshot.
            FileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(appAssembly.Location);
            ActivationView = activationView;
            Config = config;
        }

        public FileVersionInfo FileVersion { get; set; }

        public ActivationViewModel ActivationView { get; set; }

        public IUserConfigProvider Config { get; set; }

        public string BuildVersion
        {
            get
            {
                return FileVersion.ProductVersion;
            }
        }

        public string ProductCopyright
        {
            get
            {
                return FileVersion.LegalCopyright;
            }
        }

        public void NavigateTo(string link)
        {
            // The link itself is sent along with the telemetry event.
            App.Telemetry.TrackEvent("SettingsNavigateToLinkClicked", new Dictionary<string, string> { { "LinkUrl", link } });

            try
            {
                // A link that cannot be opened is logged as a warning instead of being thrown to
                // the view.
                Process.Start(new ProcessStartInfo(link));
            }
            catch (Exception e)
            {
                Log.Warn(e, FormattableString.Invariant($"Failed to open the 'Settings'-links: {link}"));
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Runs on every deactivation, including one that does not close the page, so edits are
            // saved whenever the user moves away.
            Config.Save();
        }

        protected override void OnViewReady(object view)
        {
            App.Telemetry.TrackPageView(view.ToString());
            base.OnViewReady(view);
        }
    }
}
