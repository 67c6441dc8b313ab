using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.Framework.Forms;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>The form last used for a kind of form, kept in the session store; the kind's default form until one is chosen.</summary>
    public static class LastUsedFormSessionHelper
    {
        public static string GetStoredLastUsedFormsValue(ICompanyFileStore store, object key, CompanyDefaultFormType formType)
        {
            return store.Get<string>(key, null) ?? CompanyDefaultForms.GetCompanyDefaultFormNameByType(formType);
        }

        public static void SetStoredLastUsedFormsValue(ICompanyFileStore store, object key, CompanyDefaultFormType formType, string formName)
        {
            store.SetObject(key, formName ?? CompanyDefaultForms.GetCompanyDefaultFormNameByType(formType));
        }
    }
}
