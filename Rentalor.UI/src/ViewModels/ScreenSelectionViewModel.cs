/*
 * Lists every display as a numbered, selectable ScreenViewModel and derives the selected displays
 * and their spanning bounds. Each screen reports to its parent. The parent re-announces
 * SelectedDisplays and SelectedBounds on any screen change and refuses a toggle that would leave
 * no screen selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;

namespace Rentalor.UI.ViewModels
{
    public class ScreenSelectionViewModel : PropertyChangedBase
    {
        public ScreenSelectionViewModel()
        {
            AllScreens = new List<ScreenViewModel>();
            // Numbers start at 1 and follow the order of Display.AllDisplays.
            int screenCounter = 1;
            foreach (var d in Display.AllDisplays)
            {
                var screenVM = new ScreenViewModel(d, screenCounter++) { ParentViewModel = this };
                AddScreen(screenVM);
            }
        }

        public IList<ScreenViewModel> AllScreens { get; private set; }

        /// <summary>
        /// Recomputed on each read, and returns a new list every time.
        /// </summary>
        public List<Display> SelectedDisplays => AllScreens.Where(svm => svm.IsSelected).Select(svm => svm.Display).ToList();

        public Rect SelectedBounds => Display.CalculateSpanningBounds(SelectedDisplays);

        private void AddScreen(ScreenViewModel screenVM)
        {
            screenVM.PropertyChanged += (o, e) =>
            {
                NotifyOfPropertyChange(() => SelectedDisplays);
                NotifyOfPropertyChange(() => SelectedBounds);
            };
            AllScreens.Add(screenVM);
        }

        public bool CanSwitchSelection(ScreenViewModel screen)
        {
            // Selecting is always allowed; deselecting is allowed only while another screen stays
            // selected. With two screens and only the first selected, the first cannot be
            // deselected because the count is 1, but the second can be selected.
            return (screen.IsSelected && AllScreens.Count(s => s.IsSelected) > 1) || !screen.IsSelected;
        }
    }

    public class ScreenViewModel : PropertyChangedBase
    {
        private bool isSelected;

        public ScreenViewModel(Display display, int displayNumber)
        {
            DisplayNumber = displayNumber;
            Display = display;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public Display Display { get; set; }

        public ScreenSelectionViewModel ParentViewModel { get; set; }

        public int DisplayNumber { get; set; }

        public bool IsPrimary => Display.IsPrimary;

        public Rect Bounds => Display.Bounds;

        public Rect WorkingArea => Display.WorkingArea;

        /// <summary>
        /// Uses invariant formatting, e.g. bounds of 1920 by 1080 give "1920x1080" whatever the UI
        /// culture.
        /// </summary>
        public string ResolutionText => FormattableString.Invariant($"{Display.Bounds.Width}x{Display.Bounds.Height}");

        public void SelectScreen()
        {
            // ParentViewModel must be set before this runs; ScreenSelectionViewModel's constructor
            // sets it.
            if (ParentViewModel.CanSwitchSelection(this))
            {
                IsSelected = !IsSelected;
            }
        }
    }
}
