using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.RF.Framework.Forms
{
    /// <summary>The last used form of a kind kept for this session; the built-in form until one is chosen.</summary>
    public static class LastUsedFormSessionHelper
    {
        public static string GetStoredLastUsedFormsValue(ICompanyFileStore store, object key, CompanyDefaultFormType formType)
        {
            return store.GetString(key, CompanyDefaultForms.GetCompanyDefaultFormNameByType(formType));
        }

        public static void SetStoredLastUsedFormsValue(ICompanyFileStore store, object key, CompanyDefaultFormType formType, string formName)
        {
            store.SetString(key, formName);
        }
    }
}
