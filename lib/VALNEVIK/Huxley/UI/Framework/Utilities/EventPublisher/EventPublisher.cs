using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>
    /// Passes events between parts of the program: subscribers of a type get every published event
    /// of that type, including events of types that implement it.
    /// </summary>
    public class EventPublisher : IEventPublisher
    {
        private readonly Subject<object> _events = new Subject<object>();

        public IObservable<T> GetEvent<T>()
        {
            return _events.OfType<T>();
        }

        public void Publish<T>(T publishEvent)
        {
            _events.OnNext(publishEvent);
        }
    }
}
