/*
 * Holds one mouse's cursor appearance and input behaviour and reports changes through
 * PropertyChanged. The constructor fills the properties through their setters, taking double-click
 * size and time from the system, while IsClickLockEnabled keeps its default of false. The display
 * list decides the cursor bounds: assigning SelectedDisplays recomputes CursorDisplayBounds. The
 * mouse synthesizer rebuilds its native settings on any notification, so each raised event costs
 * one rebuild.
 */
using Rentalor.UI.Win32;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Rentalor.UI.Devices.Mice
{
    /// <summary>
    /// Contains input settings for a mouse, including appearance and input behavior.
    /// </summary>
    public class MouseSettings: INotifyPropertyChanged
    {
        Color cursorColor;
        bool isShadowEnabled;
        bool areButtonsSwapped;
        bool isClickingDisabled;
        bool isClickLockEnabled;
        double pointerSpeed;
        bool invertXAxis;
        bool invertYAxis;
        int doubleClickRadius;
        int doubleClickTimeout;
        bool disableDesktopInteractions;
        Rect cursorDisplayBounds;
        List<Display> selectedDisplays;
        bool isMouseAccelerationEnabled;
        bool flipCursor;

        /// <summary>
        /// An empty display list is passed so SelectedDisplays is not null after construction.
        /// </summary>
        public MouseSettings()
            : this(new List<Display>())
        {
        }

        public MouseSettings(List<Display> displays)
        {
            CursorColor = Colors.Black;
            IsShadowEnabled = true;
            AreButtonsSwapped = false;
            IsClickingDisabled = false;
            PointerSpeed = 1;
            InvertXAxis = false;
            InvertYAxis = false;
            // SM_CXDOUBLECLK is the width in pixels of the system double-click rectangle; that
            // value is stored as the radius.
            DoubleClickRadius = NativeMethods.GetSystemMetrics(NativeEnums.SystemMetric.SM_CXDOUBLECLK);
            // GetDoubleClickTime returns milliseconds as an unsigned value, cast to int here.
            DoubleClickTimeout = (int)NativeMethods.GetDoubleClickTime();
            DisableDesktopInteractions = false;
            // Overwritten on the next line but one, when SelectedDisplays recomputes the bounds
            // from the list.
            CursorDisplayBounds = new Rect();
            SelectedDisplays = displays;
            IsMouseAccelerationEnabled = true;
            FlipCursor = false;
        }

        public Color CursorColor
        {
            get
            {
                return cursorColor;
            }

            set
            {
                // CursorColor notifies only on an actual change, unlike most setters here, which
                // notify on every assignment.
                if (cursorColor != value)
                {
                    cursorColor = value;
                    OnPropertyChanged("CursorColor");
                }
            }
        }

        public bool IsMouseAccelerationEnabled
        {
            get
            {
                return isMouseAccelerationEnabled;
            }

            set
            {
                isMouseAccelerationEnabled = value;
                OnPropertyChanged("IsMouseAccelerationEnabled");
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
                OnPropertyChanged("IsShadowEnabled");
            }
        }

        public bool AreButtonsSwapped
        {

            get
            {
                return areButtonsSwapped;
            }

            set
            {
                areButtonsSwapped = value;
                OnPropertyChanged("AreButtonsSwapped");
            }
        }

        public bool IsClickingDisabled
        {
            get
            {
                return isClickingDisabled;
            }

            set
            {
                isClickingDisabled = value;
                OnPropertyChanged("IsClickingDisabled");
            }
        }

        public bool IsClickLockEnabled
        {
            get
            {
                return isClickLockEnabled;
            }

            set
            {
                isClickLockEnabled = value;
                OnPropertyChanged("IsClickLockEnabled");
            }
        }

        public double PointerSpeed
        {
            get
            {
                return pointerSpeed;
            }

            set
            {
                pointerSpeed = value;
                OnPropertyChanged("PointerSpeed");
            }
        }

        public bool InvertXAxis
        {
            get
            {
                return invertXAxis;
            }

            set
            {
                invertXAxis = value;
                OnPropertyChanged("InvertXAxis");
            }

        }

        public bool InvertYAxis
        {
            get
            {
                return invertYAxis;
            }

            set
            {
                invertYAxis = value;
                OnPropertyChanged("InvertYAxis");
            }

        }

        /// <summary>
        /// Copied into the native settings as the double-click size by the mouse synthesizer.
        /// </summary>
        public int DoubleClickRadius
        {
            get
            {
                return doubleClickRadius;
            }

            set
            {
                doubleClickRadius = value;
                OnPropertyChanged("DoubleClickRadius");
            }
        }

        /// <summary>
        /// Milliseconds, taken from the system default unless changed.
        /// </summary>
        public int DoubleClickTimeout
        {
            get
            {
                return doubleClickTimeout;
            }

            set
            {
                doubleClickTimeout = value;
                OnPropertyChanged("DoubleClickTimeout");
            }
        }

        public bool DisableDesktopInteractions
        {
            get
            {
                return disableDesktopInteractions;
            }

            set
            {
                disableDesktopInteractions = value;
                OnPropertyChanged("DisableDesktopInteractions");
            }
        }

        public Rect CursorDisplayBounds
        {
            get
            {
                return cursorDisplayBounds;
            }

            set
            {
                // The change check matters because every SelectedDisplays assignment sets this;
                // equal bounds raise no event.
                if (cursorDisplayBounds != value)
                {
                    cursorDisplayBounds = value;
                    OnPropertyChanged("CursorDisplayBounds");
                }
            }
        }

        public List<Display> SelectedDisplays
        {
            get
            {
                return selectedDisplays;
            }
            // Assigning SelectedDisplays raises no notification of its own; listeners hear only
            // CursorDisplayBounds, and only if the spanning bounds differ. Changing the returned
            // list in place does not recompute the bounds.
            set
            {
                selectedDisplays = value;
                CursorDisplayBounds = Display.CalculateSpanningBounds(value);
            }
        }

        public bool FlipCursor
        {
            get
            {
                return flipCursor;
            }

            set
            {
                flipCursor = value;
                OnPropertyChanged("FlipCursor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raised for every property here except SelectedDisplays.
        /// </summary>
        void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propName));
        }        
    }
}
