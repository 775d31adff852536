// Stand-in for Caliburn.Micro 3's Conductor<T> and Conductor<T>.Collection.OneActive.
namespace Caliburn.Micro
{
    /// <summary>
    /// A screen that shows one item at a time, activated and deactivated with itself. Conductor<T>
    /// closes the item it leaves; Collection.OneActive keeps its items and only deactivates them.
    /// </summary>
    public class Conductor<T> : Screen where T : class
    {
        private T activeItem;

        protected virtual bool ClosesItemsItLeaves => true;

        public T ActiveItem
        {
            get { return activeItem; }
            private set
            {
                activeItem = value;
                NotifyOfPropertyChange(nameof(ActiveItem));
            }
        }

        public virtual void ActivateItem(T item)
        {
            // A null item leaves the current item active here, where Caliburn.Micro's Conductor
            // closes it and clears ActiveItem; nor does the stub ask the item it leaves whether it
            // can close.
            if (item != null && !ReferenceEquals(item, ActiveItem))
            {
                (ActiveItem as IScreen)?.Deactivate(ClosesItemsItLeaves);
                ActiveItem = item;
            }
            if (IsActive)
            {
                (item as IScreen)?.Activate();
            }
        }

        public virtual void DeactivateItem(T item, bool close)
        {
            (item as IScreen)?.Deactivate(close);
            if (close && ReferenceEquals(item, ActiveItem))
            {
                ActiveItem = null;
            }
        }

        protected override void OnActivate()
        {
            (ActiveItem as IScreen)?.Activate();
        }

        protected override void OnDeactivate(bool close)
        {
            (ActiveItem as IScreen)?.Deactivate(close);
        }

        public class Collection
        {
            public class OneActive : Conductor<T>
            {
                public BindableCollection<T> Items { get; } = new BindableCollection<T>();

                protected override bool ClosesItemsItLeaves => false;

                public override void ActivateItem(T item)
                {
                    if (item != null && !Items.Contains(item))
                    {
                        Items.Add(item);
                    }
                    base.ActivateItem(item);
                }

                /// <summary>
                /// Closing the active item leaves none active; Caliburn.Micro's OneActive activates
                /// a neighbour.
                /// </summary>
                public override void DeactivateItem(T item, bool close)
                {
                    base.DeactivateItem(item, close);
                    if (close)
                    {
                        Items.Remove(item);
                    }
                }

                protected override void OnDeactivate(bool close)
                {
                    foreach (var item in Items)
                    {
                        (item as IScreen)?.Deactivate(close);
                    }
                }
            }
        }
    }
}
