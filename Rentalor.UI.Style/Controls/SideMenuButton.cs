using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Rentalor.UI.Style.Controls
{
    /// <summary>
    /// A button of the dashboard's side menu; while Selected it shows itself as the current page.
    /// Clicking it selects it, and selecting it clears the other side menu buttons beside it.
    /// </summary>
    public class SideMenuButton : Button
    {
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register(nameof(Selected), typeof(bool), typeof(SideMenuButton), new PropertyMetadata(false, OnSelectedChanged));

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        protected override void OnClick()
        {
            Selected = true;
            base.OnClick();
        }

        private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (SideMenuButton)d;
            button.FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal;
            if ((bool)e.NewValue)
            {
                button.Background = SystemColors.HighlightBrush;
                var siblings = button.Parent == null ? Enumerable.Empty<SideMenuButton>() : LogicalTreeHelper.GetChildren(button.Parent).OfType<SideMenuButton>();
                foreach (var sibling in siblings.Where(b => b != button))
                {
                    sibling.Selected = false;
                }
            }
            else
            {
                button.ClearValue(BackgroundProperty);
            }
        }
    }
}
