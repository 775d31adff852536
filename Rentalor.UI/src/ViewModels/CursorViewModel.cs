/*
 * Keeps a cursor window in step with one mouse. It copies the mouse's colour and shadow settings
 * into its own notifying properties and moves the attached CursorView to the mouse's position.
 * Every property change on the mouse triggers a reposition, and every settings change copies both
 * settings again. Repositioning does nothing until AttachView has supplied a CursorView.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Caliburn.Micro;
using Rentalor.UI.Devices.Mice;
using Rentalor.UI.Views;
using Rentalor.UI.Win32;

namespace Rentalor.UI.ViewModels
{
    /// <summary>
    /// Represents the cursor that is shown for a mouse.
    /// </summary>
    internal class CursorViewModel : PropertyChangedBase, IViewAware
    {
        private Color cursorColor;
        private bool isShadowEnabled;

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public CursorViewModel(Mouse mouse)
        {
            Mouse = mouse;
            CursorColor = Mouse.Settings.CursorColor;
            IsShadowEnabled = Mouse.Settings.IsShadowEnabled;

            Mouse.PropertyChanged += Mouse_PropertyChanged;
            Mouse.Settings.PropertyChanged += Settings_PropertyChanged;
        }

        private Mouse Mouse { get; set; }

        private object View { get; set; }

        public Color CursorColor
        {
            get
            {
                return cursorColor;
            }
            set
            {
                cursorColor = value;
                NotifyOfPropertyChange(() => CursorColor);
            }
        }

        public bool IsShadowEnabled
        {
            get
            {
                return isShadowEnabled;
            }
            set
            {
                isShadowEnabled = value;
                NotifyOfPropertyChange(() => IsShadowEnabled);
            }
        }

        private void Mouse_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any changed property moves the window, not only a change of position.
            UpdateCursorPos();
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CursorColor = Mouse.Settings.CursorColor;
            IsShadowEnabled = Mouse.Settings.IsShadowEnabled;
        }

        public void AttachView(object view, object context = null)
        {
            View = view;
            ViewAttached?.Invoke(this, new ViewAttachedEventArgs());
            // Positions the newly attached window at once instead of waiting for the next mouse
            // event.
            UpdateCursorPos();
        }

        private void UpdateCursorPos()
        {
            var window = GetView() as CursorView;
            // Queued on the window's dispatcher because the WPF window and its handle belong to
            // that thread; the null-conditional skips views that are absent or are not a
            // CursorView.
            window?.Dispatcher.InvokeAsync(() =>
            {
                var helper = new WindowInteropHelper(window);
                // The int casts truncate the coordinates, e.g. 10.7 becomes 10. IgnoreResize makes
                // the 0,0 size irrelevant, DoNotActivate leaves focus where it is, and
                // HWND_TOPMOST keeps the window above other windows.
                NativeMethods.SetWindowPos(helper.Handle, NativeConst.HWND_TOPMOST, (int)Mouse.CursorPosition.X, (int)Mouse.CursorPosition.Y, 0, 0, NativeEnums.SetWindowPosFlags.DoNotActivate | NativeEnums.SetWindowPosFlags.IgnoreResize);
            });
        }

        public object GetView(object context = null)
        {
            return View;
        }
    }
}
