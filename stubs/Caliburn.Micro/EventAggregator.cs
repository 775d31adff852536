// Stand-in for Caliburn.Micro 3's IHandle<T>, IEventAggregator and EventAggregator.
using System.Collections.Generic;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IHandle<TMessage>
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void PublishOnUIThread(object message);
    }

    /// <summary>
    /// Hands a published message to the Handle of every subscriber that handles its type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Subscribers are held strongly with no Unsubscribe; Caliburn.Micro's holds weak
        /// references, letting dropped ones be collected.
        /// </summary>
        private readonly List<object> subscribers = new List<object>();

        public void Subscribe(object subscriber)
        {
            lock (subscribers)
            {
                if (!subscribers.Contains(subscriber))
                {
                    subscribers.Add(subscriber);
                }
            }
        }

        /// <summary>
        /// A null message reaches no handler here; Caliburn.Micro's throws.
        /// </summary>
        public void PublishOnUIThread(object message)
        {
            object[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }

            Execute.OnUIThread(() =>
            {
                foreach (var subscriber in current)
                {
                    var handlers = subscriber.GetType().GetInterfaces()
                        .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>) && i.GetGenericArguments()[0].IsInstanceOfType(message));
                    foreach (var handler in handlers)
                    {
                        handler.GetMethod(nameof(IHandle<object>.Handle)).Invoke(subscriber, new[] { message });
                    }
                }
            });
        }
    }
}
