using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Records of the company file read for lists and lookups.</summary>
    public interface IUICache
    {
        IEnumerable<T> GetItemList<T>() where T : class;
    }
}
