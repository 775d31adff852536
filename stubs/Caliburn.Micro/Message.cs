// Stand-in for Caliburn.Micro 3's Message.Attach, in the one form Rentalor's XAML uses: the name of
// a method to call on a click, with an optional $dataContext argument ("EditDevice($dataContext)").
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Caliburn.Micro
{
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            // Only menu items and buttons get a handler, on Click; Caliburn.Micro's reads full
            // trigger syntax on any element.
            var clickEvent = d is MenuItem ? MenuItem.ClickEvent : d is ButtonBase ? ButtonBase.ClickEvent : null;
            if (element != null && clickEvent != null && e.OldValue == null)
            {
                element.AddHandler(clickEvent, new RoutedEventHandler((s, args) => Invoke(element, GetAttach(element))));
            }
        }

        /// <summary>
        /// Calls the method on the nearest DataContext, from the element up, that has it.
        /// </summary>
        private static void Invoke(FrameworkElement element, string message)
        {
            var withArgument = message.EndsWith("($dataContext)");
            var methodName = withArgument ? message.Substring(0, message.IndexOf('(')) : message.Trim();
            for (DependencyObject current = element; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                var target = (current as FrameworkElement)?.DataContext;
                var method = target?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (withArgument ? 1 : 0));
                // No match does nothing here, where Caliburn.Micro's throws; nor is a CanX guard
                // applied.
                if (method != null)
                {
                    method.Invoke(target, withArgument ? new[] { element.DataContext } : null);
                    return;
                }
            }
        }
    }
}
