/*
 * Handles an authentication exception; the user name and company file information are optional and
 * default to null.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IAuthenticationExceptionHandler
    {
        void Handle(Exception ex, string userName = null, CompanyFileInformation companyFileInfo = null);
    }
}
