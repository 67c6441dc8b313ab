using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public partial class SingleTouchPayrollLandingController
    {
        private IIdamAuthenticator AuthenticationHandler { get; set; }

        /// <summary>Signs in online for the company file and gives the sign-in's token; empty when nobody signs in.</summary>
        public string GetAuthToken()
        {
            var authenticator = AuthenticationHandler ?? (AuthenticationHandler = new IdamAuthenticator(IdamClient.Instance, Context));
            return authenticator.LogInAndGetAuthToken(new CompanyFileInformation { CompanyFileName = Context.Company?.CompanyName });
        }
    }
}
