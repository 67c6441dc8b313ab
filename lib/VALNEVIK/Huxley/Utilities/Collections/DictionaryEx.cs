using System.Collections.Generic;

namespace VALNEVIK.Huxley.Utilities.Collections
{
    /// <summary>Named values of any kind, read back as the kind expected.</summary>
    public class DictionaryEx : Dictionary<string, object>
    {
        /// <summary>The value under the key when there is one of the expected kind.</summary>
        public bool GetValue<T>(string key, out T value)
        {
            object stored;
            if (TryGetValue(key, out stored) && stored is T)
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
