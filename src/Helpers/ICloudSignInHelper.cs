/*
 * Supports cloud sign-in. It saves or deletes a stored user record, redirects to password reset,
 * and checks credentials, optionally for a given company file.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface ICloudSignInHelper
    {
        void SaveUserRecord(string userName, string password, bool rememberMe);
        void DeleteUserRecord();
        void RedirectToResetPasswordSite();
        bool IsAuthenticated(string userName, string password, CompanyFileInformation companyFileInfo = null);
    }
}
