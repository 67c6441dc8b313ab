using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.RF.Framework.Forms
{
    public static class CompanyDefaultForms
    {
        /// <summary>The built-in plain form used for a kind of form until another is chosen.</summary>
        public static string GetCompanyDefaultFormNameByType(CompanyDefaultFormType formType)
        {
            return "Plain " + formType;
        }
    }
}
