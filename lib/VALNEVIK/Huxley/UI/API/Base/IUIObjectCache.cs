using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>What a session keeps of the company file's sets.</summary>
    public interface IUIObjectCache
    {
        void ClearCache(params SetType[] setTypes);
        void RefreshCache(params SetType[] setTypes);
        void SaveCacheToStorage();
        bool TryGetLookupObject<T>(int id, out T value) where T : class, VALNEVIK.Huxley.Presentation.API.PresentationEntities.ILookupKey;
    }
}
