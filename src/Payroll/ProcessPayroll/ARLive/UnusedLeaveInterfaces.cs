/*
 * Declares a pair of ids for unused leave, and a calculator whose results are read from get-only
 * properties after the calculation method runs.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
	public interface IUnUsedLeave
	{
		int PayrollCategoryId { get; set; }
		int EmployeePayrollDetailRecordId { get; set; }
	}

	public interface IUnusedLeaveCalc
	{
		/// <summary>
		/// The amount is nullable, so a call can pass no current change amount at all.
		/// </summary>
		void CalculateUnusedLeave_ForFinancialAndHourlyLineAndWasNotUnderPayrollTaxCategory(IEmployeePaymentTemplate employeePaymentTemplate, decimal? currentChangesAmount, DateTime payRunDate);

		bool IsLeaveOverused { get;  }

		List<int> LinkedAccountList { get;  }
	}
}
