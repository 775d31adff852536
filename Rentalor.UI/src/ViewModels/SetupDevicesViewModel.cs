using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Rentalor.Common.Extensions;
using Rentalor.Common.ViewModels;
using Rentalor.UI.Win32;

namespace Rentalor.UI.ViewModels
{
    internal class SetupDevicesViewModel : Screen
    {
        public SetupDevicesViewModel(IWindowManager windowManager, IUserConfigProvider config)
        {
            WindowManager = windowManager;
            Config = config;
            UacShield = GetUacShield();
        }

        private IWindowManager WindowManager { get; set; }

        private IUserConfigProvider Config { get; set; }

        public BitmapSource UacShield { get; set; }

        #region Setup RentaLor devices

        /// <summary>
        /// Gets the system's UAC shield icon.
        /// </summary>
        /// <returns>The bitmap that contains the Uac Shield for a button</returns>
        private BitmapSource GetUacShield()
        {
            BitmapSource icon = null;

            // Starting from Windows Vista/Server 2008 the SHGetStockIconInfo function is available, which allows getting the UAC icon:
            if (Environment.OSVersion.Version.Major >= 6)
            {
                var shieldStockIcon = new NativeStructs.SHSTOCKICONINFO();
                // cbSize must be set before the call, or the API rejects the structure.
                shieldStockIcon.cbSize = (uint)Marshal.SizeOf(typeof(NativeStructs.SHSTOCKICONINFO));
                Marshal.ThrowExceptionForHR(NativeMethods.SHGetStockIconInfo(NativeEnums.SHSTOCKICONID.SIID_SHIELD, NativeEnums.SHGSI.SHGSI_ICON, ref shieldStockIcon));
                icon = Imaging.CreateBitmapSourceFromHIcon(shieldStockIcon.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // The copy into the BitmapSource is made first, so the native icon can be released
                // right after without leaking the handle.
                NativeMethods.DestroyIcon(shieldStockIcon.hIcon);
            }
            else // For pre-Windows Vista, we fall back to using the System.Drawing functionality:
            {
                icon = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Shield.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }

            return icon;
        }

        /// <summary>
        /// Starts the DeviceSetup program, which has the right to alter the driver
        /// database, and shuts this application down.
        /// </summary>
        public void StartDeviceSetup()
        {
            App.Telemetry.TrackEvent("StartDeviceSetupClicked");

            try
            {
                // DeviceSetup is started from, and in, this program's folder, where it finds
                // Driver\, whatever the current working directory.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceSetup.exe"),
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                    Arguments = Config.SendUsageData ? "" : "--disableTelemetry"
                });
                // Shuts down only after Process.Start returns; if the launch throws, for example
                // because elevation is declined, the application keeps running and shows the error
                // instead.
                Application.Current.Shutdown(0);
            }
            catch (Exception e)
            {
                var dialogViewModel = IoC.Get<ErrorDialogViewModel>();
                dialogViewModel.MessageHeader = "Couldn't start DeviceSetup";
                dialogViewModel.MessageText = e.Message;
                dialogViewModel.Exception = e;
                WindowManager.ShowDialog(dialogViewModel);
            }
        }

        #endregion

        protected override void OnViewReady(object view)
        {
            App.Telemetry.TrackPageView(view.ToString());
            base.OnViewReady(view);
        }
    }
}
