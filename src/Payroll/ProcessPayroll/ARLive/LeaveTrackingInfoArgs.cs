/*
 * Holds one employee's pay period dates, id, name and pay run reference data in one object that is
 * set once by the constructor.
 */
using System;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
	public class LeaveTrackingInfoArgs
	{
		/// <summary>
		/// No argument is checked, so a null name or reference data is stored as given.
		/// </summary>
		public LeaveTrackingInfoArgs (DateTime payPeriodStart, DateTime payPeriodEnd, int employeeId, string employeeName, IPayRunReferenceDataContainer referenceData)
		{
			PayPeriodStart = payPeriodStart;
			PayPeriodEnd = payPeriodEnd;
			EmployeeId = employeeId;
			EmployeeName = employeeName;
			ReferenceData = referenceData;
		}

		/// <summary>
		/// Private setters keep each value fixed after construction for outside code.
		/// </summary>
		public DateTime PayPeriodStart { get; private set; }
		public DateTime PayPeriodEnd { get; private set; }
		public int EmployeeId { get; private set; }
		public string EmployeeName { get; private set; }
		public IPayRunReferenceDataContainer ReferenceData { get; private set; }
	}
}
