/*
 * Builds the tray application at startup: it reads the user's options, sets up telemetry and
 * activation, and picks real or test mice. It then shows one cursor window per mouse and the tray
 * icon that opens the dashboard. The file stream factory and the licence store are shared by the
 * stores and view models that need them. OnExit releases the mouse manager and flushes telemetry.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Rentalor.Common;
using Rentalor.Devices;
using Rentalor.Devices.ProductLookup;
using Rentalor.UI.Activation;
using Rentalor.UI.Devices;
using Rentalor.UI.ViewModels;

namespace Rentalor.UI
{
    /// <summary>
    /// Joins the program's parts by hand and lives in the tray until the tray menu's Exit; started
    /// with --testmice it runs two test mice without the driver.
    /// </summary>
    public partial class App : Application
    {
        private IMouseManager mouseManager;

        /// <summary>
        /// Usage data, disabled while the user's SendUsageData option is off; no instrumentation
        /// key is configured here.
        /// </summary>
        public static TelemetryClient Telemetry { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var config = new UserConfigProvider();
            // The usage option is read once here, so telemetry follows the value that
            // UserConfig.xml held at startup.
            Telemetry = new TelemetryClient(new TelemetryConfiguration { DisableTelemetry = !config.SendUsageData });
            var eventAggregator = new EventAggregator();
            var windowManager = new WindowManager();
            // Caliburn's IoC is answered by creating each requested type with its parameterless
            // constructor and ignoring the key; a type without such a constructor throws.
            IoC.GetInstance = (type, key) => Activator.CreateInstance(type);

            var fileStreamFactory = new FileStreamFactory();
            var licenseStore = new LocalAppDataFileLicenseStore(fileStreamFactory);
            var activationService = new RestActivationService(
                new RestClientFactory(ConfigurationManager.AppSettings["ActivationServerUrl"]),
                new MachineIdGenerator(),
                licenseStore);

            // The argument must match exactly, including case.
            if (e.Args.Contains("--testmice"))
            {
                mouseManager = new TestMouseManager();
            }
            else
            {
                var deviceEnumerator = new DeviceEnumerator(new DeviceInfoFactory(new HidProductLookup(new UsbIdsTextReaderFactory()), new DevicePropertiesLookup()));
                mouseManager = new MouseManager(deviceEnumerator, new FileMouseCollectionStore(fileStreamFactory));
            }
            // Initialize runs before Mice is read below and before the dashboard's device list is
            // given the manager.
            mouseManager.Initialize();

            var dashboard = new DashboardShellViewModel(
                eventAggregator,
                new SettingsViewModel(config, new ActivationViewModel(activationService, licenseStore)),
                new WelcomeViewModel(eventAggregator, config),
                new MyDevicesViewModel(eventAggregator, new MyDevicesListViewModel(mouseManager, eventAggregator), new EditDeviceViewModel(eventAggregator)),
                new SetupDevicesViewModel(windowManager, config),
                new RemoteControlViewModel());

            foreach (var mouse in mouseManager.Mice)
            {
                windowManager.ShowWindow(new CursorViewModel(mouse));
            }
            windowManager.ShowWindow(new NotifyIconViewModel(windowManager, eventAggregator, dashboard, config));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The null checks cover an exit that comes before OnStartup has finished setting
            // these.
            mouseManager?.Dispose();
            // Flush pushes any telemetry still buffered before the process ends.
            Telemetry?.Flush();
            base.OnExit(e);
        }
    }
}
