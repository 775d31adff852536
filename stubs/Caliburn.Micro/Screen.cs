// Stand-in for Caliburn.Micro 3's IScreen and Screen.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// A model with a name and a life: activated while it is shown, deactivated (and perhaps closed)
    /// when it is not.
    /// </summary>
    public interface IScreen : IViewAware
    {
        string DisplayName { get; set; }

        bool IsActive { get; }

        void Activate();

        void Deactivate(bool close);

        void TryClose(bool? dialogResult = null);
    }

    public class Screen : PropertyChangedBase, IScreen
    {
        private static readonly object DefaultContext = new object();
        private readonly Dictionary<object, object> views = new Dictionary<object, object>();
        private string displayName;

        public Screen()
        {
            displayName = GetType().FullName;
        }

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        public virtual string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// No OnInitialize runs before the first activation and no Activated event is raised,
        /// unlike Caliburn.Micro's Screen.
        /// </summary>
        public void Activate()
        {
            if (IsActive)
            {
                return;
            }
            IsActive = true;
            OnActivate();
            NotifyOfPropertyChange(nameof(IsActive));
        }

        public void Deactivate(bool close)
        {
            // Closing a never-activated screen still runs OnDeactivate here; Caliburn.Micro's
            // skips one never initialized and raises Deactivating and Deactivated.
            if (!IsActive && !close)
            {
                return;
            }
            IsActive = false;
            OnDeactivate(close);
            NotifyOfPropertyChange(nameof(IsActive));
        }

        /// <summary>
        /// Closes the window that shows this screen, with the dialog result given.
        /// </summary>
        public virtual void TryClose(bool? dialogResult = null)
        {
            var window = GetView() as Window ?? (GetView() is DependencyObject view ? Window.GetWindow(view) : null);
            if (window == null)
            {
                return;
            }
            if (dialogResult.HasValue && System.Windows.Interop.ComponentDispatcher.IsThreadModal)
            {
                window.DialogResult = dialogResult;
            }
            window.Close();
        }

        public void AttachView(object view, object context = null)
        {
            views[context ?? DefaultContext] = view;
            var element = view as FrameworkElement;
            if (element != null)
            {
                if (element.IsLoaded)
                {
                    ViewIsLoaded(view);
                }
                else
                {
                    RoutedEventHandler loaded = null;
                    loaded = (s, e) =>
                    {
                        element.Loaded -= loaded;
                        ViewIsLoaded(view);
                    };
                    element.Loaded += loaded;
                }
            }
            ViewAttached?.Invoke(this, new ViewAttachedEventArgs { View = view, Context = context });
        }

        public object GetView(object context = null)
        {
            object view;
            return views.TryGetValue(context ?? DefaultContext, out view) ? view : null;
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }

        protected virtual void OnViewReady(object view)
        {
        }

        private void ViewIsLoaded(object view)
        {
            OnViewLoaded(view);
            // OnViewReady follows OnViewLoaded at once; Caliburn.Micro's waits for a layout pass
            // and, while inactive, for activation.
            OnViewReady(view);
        }
    }
}
