/*
 * Conductor that shows one of five screens at a time, starting with the welcome screen on
 * activation. Each navigation method logs a telemetry event, then activates its screen. The shell
 * subscribes to the event aggregator, so a ChangeShellViewMessage opens device setup just as the
 * button does. The view kept from OnViewReady lets that path mark the setup button selected.
 */
using Caliburn.Micro;
using Rentalor.UI.Views;

namespace Rentalor.UI.ViewModels
{
	internal class DashboardShellViewModel : Conductor<IScreen>.Collection.OneActive, IHandle<Messages.ChangeShellViewMessage>
	{
		private SettingsViewModel settingsViewModel;
		private WelcomeViewModel welcomeViewModel;
		private MyDevicesViewModel myDevicesViewModel;
		private SetupDevicesViewModel setupDevicesViewModel;
		private RemoteControlViewModel remoteControlViewModel;

		public DashboardShellViewModel(
			IEventAggregator eventAggregator,
			SettingsViewModel settingsViewModel,
			WelcomeViewModel welcomeViewModel,
			MyDevicesViewModel myDevicesViewModel,
			SetupDevicesViewModel setupDevicesViewModel,
			RemoteControlViewModel remoteControlViewModel)
		{
            this.settingsViewModel = settingsViewModel;
            this.welcomeViewModel = welcomeViewModel;
            this.myDevicesViewModel = myDevicesViewModel;
            this.setupDevicesViewModel = setupDevicesViewModel;
            this.remoteControlViewModel = remoteControlViewModel;

            DisplayName = "Rentalor Dashboard";
            EventAggregator = eventAggregator;
            // Subscribing here means a ChangeShellViewMessage published before activation is
            // handled as well.
            EventAggregator.Subscribe(this);
        }

        private IEventAggregator EventAggregator { get; set; }
        private DashboardShellView View { get; set; }

		protected override void OnActivate()
		{
			base.OnActivate();
			ActivateItem(welcomeViewModel);
		}

		public void NavigateToSettings()
		{
			App.Telemetry.TrackEvent("NavigateToSettingsClicked");
			ActivateItem(settingsViewModel);
		}

		public void NavigateToMyDevices()
		{
			App.Telemetry.TrackEvent("NavigateToMyDevicesClicked");
			ActivateItem(myDevicesViewModel);
		}

		public void NavigateToSetupNewDevice()
		{
			App.Telemetry.TrackEvent("NavigateToSetupNewDeviceClicked");
			// View is null until OnViewReady has run, or if the view is not a DashboardShellView;
			// then the button selection is skipped.
			if (View != null)
			{
				View.SetupDevicesButton.Selected = true;
			}
			ActivateItem(setupDevicesViewModel);
		}

		public void NavigateToWelcome()
		{
			App.Telemetry.TrackEvent("NavigateToWelcomeClicked");
			ActivateItem(welcomeViewModel);
		}

		public void NavigateToRemote()
		{
			App.Telemetry.TrackEvent("NavigateToRemoteClicked");
			ActivateItem(remoteControlViewModel);
		}

		public void Handle(Messages.ChangeShellViewMessage message)
		{
			// Message-driven navigation logs the same "Clicked" telemetry event as the button.
			NavigateToSetupNewDevice();
		}

		protected override void OnViewReady(object view)
		{
			App.Telemetry.TrackPageView(view.ToString());
			View = view as DashboardShellView;
			base.OnViewReady(view);
		}
	}
}
