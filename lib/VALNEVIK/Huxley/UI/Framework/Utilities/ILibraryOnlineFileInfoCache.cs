using System.Collections.Generic;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>The online files last listed, shown while the user is not signed in.</summary>
    public interface ILibraryOnlineFileInfoCache
    {
        IEnumerable<CloudFileDisplayInfo> GetCachedOnlineFileInfo();
        void CacheOnlineFileInfo(IEnumerable<CloudFileDisplayInfo> files);
    }
}
