/*
 * Declares the data validation controller's base type and interface, and hides the base context
 * with one typed as the pay run context, which the validation call goes through.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    using Base;
    using System.Windows.Forms;
    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.ApplicationServices.Payroll;
    using VALNEVIK.Huxley.API.DTO;
    using VALNEVIK.Huxley.UI.API;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Model.Context.ARLive;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
    using VALNEVIK.Huxley.UI.Utilities;
    using VALNEVIK.Huxley.API;

    /// <summary>
    /// Controller to display single touch payroll pre-pay run data validation
    /// </summary>
    public partial class SingleTouchPayrollDataValidationController : BaseControllerBusinessObject<IPayRunValidationService, IPayRun, UIPayRun>, ISingleTouchPayrollDataValidationController
    {
        /// <summary>
        /// context
        /// </summary>
        public new IPayRunContext Context
        {
            // This cast throws InvalidCastException when the base context is not a pay run
            // context, so the controller must be opened with one.
            get { return (IPayRunContext)base.Context; }
        }
    }
}
