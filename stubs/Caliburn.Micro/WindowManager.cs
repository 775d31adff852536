// Stand-in for Caliburn.Micro 3's IWindowManager and WindowManager.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);

        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Shows a model in a window of its located view: a Window as it is, any other view inside a
    /// window titled with the model's DisplayName. The model is activated with the window, and
    /// deactivated and closed when the window closes.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        private readonly Dictionary<object, Window> openWindows = new Dictionary<object, Window>();

        public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            Window open;
            if (openWindows.TryGetValue(rootModel, out open))
            {
                open.Activate();
                return;
            }
            CreateWindow(rootModel, context).Show();
        }

        public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            Window open;
            if (openWindows.TryGetValue(rootModel, out open))
            {
                open.Activate();
                return null;
            }
            return CreateWindow(rootModel, context).ShowDialog();
        }

        private Window CreateWindow(object rootModel, object context)
        {
            var view = View.LocateForModel(rootModel, context);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            if (rootModel is IScreen && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
            {
                window.SetBinding(Window.TitleProperty, new Binding(nameof(IScreen.DisplayName)) { Source = rootModel });
            }
            View.Bind(rootModel, view, context);

            openWindows[rootModel] = window;
            window.Closed += (s, e) =>
            {
                openWindows.Remove(rootModel);
                (rootModel as IScreen)?.Deactivate(true);
            };
            (rootModel as IScreen)?.Activate();
            return window;
        }
    }
}
