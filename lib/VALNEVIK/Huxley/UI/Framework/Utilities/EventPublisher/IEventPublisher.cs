using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>Passes events between screens that don't know each other.</summary>
    public interface IEventPublisher
    {
        IObservable<T> GetEvent<T>();
        void Publish<T>(T publishEvent);
    }
}
