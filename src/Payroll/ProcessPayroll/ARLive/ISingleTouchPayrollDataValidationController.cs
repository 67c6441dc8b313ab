/*
 * Declares a controller that holds the Single Touch Payroll validation errors for a pay run. It
 * also keeps a settable link back to the select-and-edit-employees controller and to the
 * validation parameters. Every property has a setter, so the parent can wire these members up
 * after construction.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Domain.Payroll.Reporting;
using VALNEVIK.Huxley.Domain.Payroll.Reporting.Definitions;
using VALNEVIK.Huxley.Domain.Payroll.Validation;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.EDI;
using VALNEVIK.Huxley.UI.Framework.EDI.Parameters;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
	public interface ISingleTouchPayrollDataValidationController : IControllerBusinessObject
	{
		IMessageBoxAlert MessageBoxAlert { get; set; }
	    IEnumerable<IPayrunValidationError> DataValidationResults { get; set; }
        ISelectEditEmployeesPayController ParentController { get; set; }
        SingleTouchPayrollDataValidationParams DataValidationParams { get; set; }
		/// <summary>
		/// Returns nothing. The errors are exposed through the DataValidationResults property.
		/// </summary>
		void GetSingleTouchPayrollDataValidationResults();
	}
}
