/*
 * Welcome screen whose setup action logs telemetry and publishes ChangeShellViewMessage on the UI
 * thread. The dashboard shell handles that message by switching to device setup.
 */
using System.Windows.Controls;
using Caliburn.Micro;
using Rentalor.UI.ViewModels.Messages;
using Rentalor.UI.Views;

namespace Rentalor.UI.ViewModels
{
	internal class WelcomeViewModel : Screen
	{
		public WelcomeViewModel(IEventAggregator eventAggregator, IUserConfigProvider config)
		{
			EventAggregator = eventAggregator;
			Config = config;
		}

		private IEventAggregator EventAggregator { get; set; }
		public IUserConfigProvider Config { get; set; }

		public void ShowSetupDevices()
		{
			App.Telemetry.TrackEvent("ShowSetupDevicesClicked");
			EventAggregator.PublishOnUIThread(new ChangeShellViewMessage());
		}

		protected override void OnViewReady(object view)
		{
			App.Telemetry.TrackPageView(view.ToString());
			base.OnViewReady(view);
		}

		protected override void OnDeactivate(bool close)
		{
			// Runs on every deactivation, including a switch to another screen, not only when the
			// screen closes.
			Config.Save();
			base.OnDeactivate(close);
		}
	}
}
