namespace VALNEVIK.Huxley.Utilities.General
{
    public class EventArgs : System.EventArgs
    {
    }

    /// <summary>Event data carrying one item.</summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
