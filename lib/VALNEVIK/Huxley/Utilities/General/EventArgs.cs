namespace VALNEVIK.Huxley.Utilities.General
{
    /// <summary>Event data carrying one item.</summary>
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
