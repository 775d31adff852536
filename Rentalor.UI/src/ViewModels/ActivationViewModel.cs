/*
 * Drives the product activation dialog, which switches its ViewName between a summary view and a
 * key-entry view and reports the license state. Loading the view, and every close request,
 * re-reads the stored license and the activation state on a background task. ActivateProduct's
 * first call only switches to the key-entry view. A later call sends ProductKey to the activation
 * service with the current cancellation token, which Cancel triggers while IsBusy is set. The
 * token source is replaced after every attempt and disposed in Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Rentalor.UI.Activation;

namespace Rentalor.UI.ViewModels
{
    [SuppressMessage("Maintainability", "CA1724:Das Typnamespace\\'ViewModels\\' kollidiert mit dem unter \\'Rentalor.UI.ViewModels\\' definierten Namespace.", Justification = "Makes usage easier.")]
    internal class ActivationViewModel : Conductor<Screen>, IDisposable
    {
        private bool isBusy;
        private string activationError = "";
        /// <summary>
        /// Replaced with a fresh source after every activation attempt, so a cancelled token never
        /// reaches the next attempt; Cancel and Dispose act on whichever instance is current.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private bool isProductActivated;
        private string viewName;
        private string offlineActivationRequestText;

        public ActivationViewModel(IActivationService activationService, ILicenseStore licenseStore)
        {
            tokenSource = new CancellationTokenSource();
            ActivationService = activationService;
            LicenseStore = licenseStore;
            OfflineActivationRequestText = "loading, one moment please...";
            // Starts on the summary view; ActivateProduct and TryClose move between "Summary" and
            // "EnterKey".
            ViewName = "Summary";
        }

        private IActivationService ActivationService { get; set; }

        private ILicenseStore LicenseStore { get; set; }

        /// <summary>
        /// Set without its own change notification; the IsProductActivated setter raises the
        /// notification for it instead.
        /// </summary>
        public string ObfuscatedProductKey { get; set; }

        private string DeactivationStatus { get; set; }

        public string ProductKey { get; set; }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        public string ActivationError
        {
            get
            {
                return activationError;
            }
            set
            {
                activationError = value;
                NotifyOfPropertyChange(() => ActivationError);
            }
        }

        public bool IsProductActivated
        {
            get { return isProductActivated; }
            set
            {
                isProductActivated = value;
                NotifyOfPropertyChange(() => IsProductActivated);
                NotifyOfPropertyChange(() => ObfuscatedProductKey);
            }
        }

        public string ViewName
        {
            get { return viewName; }
            set
            {
                viewName = value;
                NotifyOfPropertyChange(() => ViewName);
            }
        }

        public string OfflineActivationRequestText
        {
            get { return offlineActivationRequestText; }
            set
            {
                offlineActivationRequestText = value;
                NotifyOfPropertyChange(() => OfflineActivationRequestText);
            }
        }

        protected override void OnViewLoaded(object view)
        {
            UpdateLicenseInformationAsync();
            base.OnViewLoaded(view);
        }

        private async void UpdateLicenseInformationAsync()
        {
            await Task.Run(() =>
            {
                var license = LicenseStore.Retrieve();
                ObfuscatedProductKey = license?.ObfuscatedProductKey;
                IsProductActivated = ActivationService.IsLocallyActivated();
                OfflineActivationRequestText = ActivationService.GenerateOfflineActivationRequestString();
            });
        }

        public async void ActivateProduct()
        {
            App.Telemetry.TrackEvent("ActivateProductClicked");

            // The first click only reveals the key-entry view; activation runs only on a click
            // made while that view is shown.
            if (ViewName != "EnterKey")
            {
                ViewName = "EnterKey";
                return;
            }

            ActivationError = "";
            IsBusy = true;
            try
            {
                // Cancel signals this token while IsBusy is true, and cancellation surfaces as
                // TaskCanceledException. The specific catch clauses must stay ahead of the general
                // Exception clause, which would otherwise take them with a less specific message.
                var result = await ActivationService.TryActivateAsync(ProductKey, tokenSource.Token);
                if (!result.Succeeded)
                {
                    ActivationError = result.Error;
                }
                else
                {
                    // On success the overridden TryClose refreshes the license information and
                    // returns to the summary view.
                    TryClose(true);
                }
            }
            catch (TaskCanceledException)
            {
                ActivationError = "Activation was canceled.";
            }
            catch (ArgumentException)
            {
                ActivationError = "You did not enter a valid product key.";
            }
            catch (Exception e)
            {
                ActivationError = "An error occurred: " + e.Message;
            }
            finally
            {
                // Runs for every outcome, so each attempt gets an unused token source.
                tokenSource.Dispose();
                tokenSource = new CancellationTokenSource();
            }

            // Reached after every outcome because every exception is caught above.
            IsBusy = false;
        }

        public void NavigateToLink(string link)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(link));
        }

        public void Cancel()
        {
            // While an activation runs this only cancels it; otherwise it leaves the key-entry
            // view through TryClose.
            if (IsBusy)
            {
                tokenSource?.Cancel();
            }
            else
            {
                TryClose(false);
            }
        }

        /// <summary>
        /// Does not call the base implementation. Instead of closing, it reloads the license
        /// information and shows the summary view, whatever dialogResult is.
        /// </summary>
        public override void TryClose(bool? dialogResult = null)
        {
            UpdateLicenseInformationAsync();
            ViewName = "Summary";
        }

        public void Dispose()
        {
            tokenSource.Dispose();
        }

        protected override void OnViewReady(object view)
        {
            App.Telemetry.TrackPageView(view.ToString());
            base.OnViewReady(view);
        }
    }
}
