namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>A value kept under a name among a transaction's properties.</summary>
    public class PropertyObject
    {
        public PropertyObject()
        {
        }

        public PropertyObject(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}
