namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>A choice for a list: its key, its value and the text shown for it.</summary>
    public class KeyValueTriplet<TKey, TValue, TText>
    {
        public KeyValueTriplet(TKey key, TValue value, TText text)
        {
            Key = key;
            Value = value;
            Text = text;
        }

        public TKey Key { get; }
        public TValue Value { get; }
        public TText Text { get; }
    }
}
