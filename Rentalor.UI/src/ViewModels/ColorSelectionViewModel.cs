/*
 * Builds the bindable list of cursor colour brushes from a fixed hex palette and tracks which
 * brush is selected. Repeated palette entries are dropped, so the 41 entries give 37 brushes. The
 * first brush is preselected through the field, without raising a notification.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Caliburn.Micro;

namespace Rentalor.UI.ViewModels
{
    internal class ColorSelectionViewModel : PropertyChangedBase
    {
        private SolidColorBrush selected;

        private readonly string[] ColorPalette =
        {
            "#A4C400", "#10893E", "#00CC6A", "#107C10", "#498205",
            "#60A917", "#008A00", "#00ABA9",
            "#0078D7", "#0063B1", "#8E8CD8", "#1BA1E2",
            "#3E65FF", "#6A00FF", "#AA00FF", "#F472D0", "#D80073", "#A20025",
            "#E51400", "#FA6800", "#F0A30A", "#FFB900", "#FF8C00", "#F7630C",
            "#CA5010", "#DA3B01", "#EF6950", "#D13438", "#FF4343", "#E3C800",
            "#F0A30A", "#825A2C", "#87794E", "#6D8764", "#647687", "#76608A", "#647687",
            "#87794E", "#825A2C", "#FFFFFF", "#000000"
        };

        public ColorSelectionViewModel()
        {
            Colors = new List<SolidColorBrush>();
            // Distinct keeps the first occurrence of each hex string, so the palette order decides
            // the brush order.
            foreach (var hex in ColorPalette.Distinct()) // startup optimization: if we are using the same color twice, we don't need to create two color objects
            {
                Colors.Add(new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex)));
            }

            selected = Colors[0];
        }

        public SolidColorBrush SelectedColor
        {
            get => selected;
            set
            {
                // Brushes compare by reference, so only assigning a different brush object raises
                // SelectedColor; null is accepted as a value.
                if (selected != value)
                {
                    selected = value;
                    NotifyOfPropertyChange(() => SelectedColor);
                }
            }
        }

        public List<SolidColorBrush> Colors { get; private set; }
    }
}
