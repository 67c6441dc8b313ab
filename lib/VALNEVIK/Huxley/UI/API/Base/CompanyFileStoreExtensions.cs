namespace VALNEVIK.Huxley.UI.API.Base
{
    public static class CompanyFileStoreExtensions
    {
        /// <summary>
        /// The model kept under the key in this session when there is one of that kind; otherwise
        /// the given model, now kept under the key, so its later changes last for the session.
        /// </summary>
        public static T GetUpdatedIUIObject<T>(this ICompanyFileStore store, object key, T model) where T : class, IUIObject
        {
            var stored = store.GetObject(key) as T;
            if (stored != null)
            {
                return stored;
            }
            store.SetObject(key, model);
            return model;
        }
    }
}
