using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Rentalor.UI
{
    /// <summary>
    /// One of the PC's screens, in device pixels; stored with the mouse settings.
    /// </summary>
    public class Display
    {
        public static IEnumerable<Display> AllDisplays => System.Windows.Forms.Screen.AllScreens.Select(s => new Display
        {
            Bounds = new Rect(s.Bounds.X, s.Bounds.Y, s.Bounds.Width, s.Bounds.Height),
            WorkingArea = new Rect(s.WorkingArea.X, s.WorkingArea.Y, s.WorkingArea.Width, s.WorkingArea.Height),
            IsPrimary = s.Primary
        });

        public Rect Bounds { get; set; }

        public Rect WorkingArea { get; set; }

        public bool IsPrimary { get; set; }

        /// <summary>
        /// The smallest rectangle that holds every display's bounds; an empty Rect for none.
        /// </summary>
        public static Rect CalculateSpanningBounds(IEnumerable<Display> displays)
        {
            var bounds = Rect.Empty;
            foreach (var display in displays)
            {
                bounds.Union(display.Bounds);
            }
            return bounds.IsEmpty ? new Rect() : bounds;
        }
    }
}
