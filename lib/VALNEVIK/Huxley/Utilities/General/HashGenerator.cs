namespace VALNEVIK.Huxley.Utilities.General
{
    /// <summary>Builds one hash code from several values, in the order they are included.</summary>
    public class HashGenerator
    {
        private int _hash = 17;

        public HashGenerator Include(object value)
        {
            _hash = unchecked(_hash * 31 + (value?.GetHashCode() ?? 0));
            return this;
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        public override bool Equals(object obj)
        {
            return obj is HashGenerator other && other._hash == _hash;
        }
    }
}
