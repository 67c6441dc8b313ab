/*
 * Keeps the last tax inclusive choice for each form type in the company file store. Both methods
 * build the same key, so a get returns what a set with that key and form type stored, or
 * defaultValue before any set.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The tax inclusive setting a kind of form last used, kept for the session.</summary>
    public static class EventTaxInclusiveSessionHelper
    {
        public static bool GetStoredTaxInclusiveValue(this ICompanyFileStore store, object key, TaxInclusiveFormType formType, bool defaultValue = false)
        {
            return store.Get(KeyOf(key, formType), defaultValue);
        }

        public static void SetStoredTaxInclusiveValue(this ICompanyFileStore store, object key, TaxInclusiveFormType formType, bool value)
        {
            store.SetObject(KeyOf(key, formType), value);
        }

        /// <summary>
        /// Joins the key's text, an underscore and the form type's enum name. A null key gives just
        /// the underscore and the name.
        /// </summary>
        private static string KeyOf(object key, TaxInclusiveFormType formType)
        {
            return key + "_" + formType;
        }
    }
}
