/*
 * Reports that super signup is available only when the company licence is for neither a sample
 * file nor a tutorial file.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    public class ConfirmSuperRegistrationController : BaseController
    {
        public bool IsSignupEnabled()
        {
            var licence = Context.CompanyLicence;
            return !licence.IsSampleFile && !licence.IsTutorialFile;
        }
    }
}
