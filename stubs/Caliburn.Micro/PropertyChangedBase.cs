// Stand-in for Caliburn.Micro 3's PropertyChangedBase, IViewAware and ViewAttachedEventArgs.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    /// <summary>
    /// Raises PropertyChanged on the UI thread.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            Execute.OnUIThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }

    /// <summary>
    /// A model that is told of the view that shows it.
    /// </summary>
    public interface IViewAware
    {
        event EventHandler<ViewAttachedEventArgs> ViewAttached;

        void AttachView(object view, object context = null);

        object GetView(object context = null);
    }

    public class ViewAttachedEventArgs : EventArgs
    {
        public object View { get; set; }

        public object Context { get; set; }
    }
}
