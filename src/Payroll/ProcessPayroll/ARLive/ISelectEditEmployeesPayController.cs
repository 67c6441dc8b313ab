/*
 * Declares the controller contract for the screen that lists employee payment templates for a pay
 * run, tracks which ones are checked, and sends the pay event. It extends both STP controller
 * interfaces, so an implementation must also supply their members.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.RF.API.Reports;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.BusinessLayer.Payroll.EmployeePaymentTemplate;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
	public interface ISelectEditEmployeesPayController : IStpBaseController, IStpDeclarationController
	{
		bool AskToResetActivePayRun();

		IList<UIEmployeePaymentTemplateSummary> EmployeePaymentTemplateSummaries { get; }
										  
		/// <summary>
		/// Has the same element type as EmployeePaymentTemplateSummaries. Both lists are get-only,
		/// so callers can read or change their items but cannot assign a new list.
		/// </summary>
		IList<UIEmployeePaymentTemplateSummary> CheckedEmployeePaymentTemplates { get; }
		bool SendPayEvent();
		void AskToSaveEmployeePaymentTemplatesBeforeClosing(PageLeavingEventArgs args, bool isFormClosing);
		bool HasEmployeesSelected { get; }
		/// <summary>
		/// Takes the same page-leaving arguments and form-closing flag as
		/// AskToSaveEmployeePaymentTemplatesBeforeClosing.
		/// </summary>
		void SaveEmployeePaymentTemplatesBeforeClosing(PageLeavingEventArgs args, bool isFormClosing);
		void HandleSaveWarnings(IUIWarningConfirmationEventArgs confirmation);
		/// <summary>
		/// This method and DisplayInvalidStpPayloadMessageBox both take the raised exception and
		/// return a bool that callers can branch on.
		/// </summary>
		bool HandleSaveErrors(Exception exception);
		bool DisplayInvalidStpPayloadMessageBox(Exception exception);
		void LaunchPreviewPayrollVerificationReport(IReportsFactory reportsFactory);
		void LaunchPreviewPayrunActivityReport(IReportsFactory reportsFactory);		
		void LaunchPayEmployeeTemplate(UIEmployeePaymentTemplateSummary template);
		void EmployeeSelectionChanged();
		bool IsStpPhase2 { get; }
		bool IsStp1AndDeprecated { get; }
		Guid PayRunId { get; set; }
		void BuildEmployeePaymentTemplateSummaries();
	}
}
