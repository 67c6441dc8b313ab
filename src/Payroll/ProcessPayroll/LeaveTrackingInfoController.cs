/*
 * Exposes an hourly wages line, its payment event and a read-only flag, all passed in positional
 * entity parameters: 0 the selected event, 1 the wages line model and 2 the flag.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Formatters;
using VALNEVIK.Huxley.UI.API.MessageContainer;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll
{
	public class LeaveTrackingInfoController :
		BaseControllerBusinessObject<IIntEmployeePaymentEventService, IEmployeePaymentEventHourlyWagesLine, UIEmployeePaymentEventHourlyWagesLine>
	{	
		public bool IsReadOnly
		{
			// Hard cast of parameter 2, which throws if it does not hold a bool.
			get { return (bool)EntInfo.Parameters[2]; }
		}

		public UIEmployeePaymentEvent SelectedEvent
		{
			get
			{
				// Returns null when the parameters are null or empty, or when parameter 0 is not a
				// UIEmployeePaymentEvent.
				if (EntInfo.Parameters != null)
				{
					if (EntInfo.Parameters.Any())
					{
						return EntInfo.Parameters[0] as UIEmployeePaymentEvent;
					}
				}
				return null;
			}
		}

		public override IEmployeePaymentEventHourlyWagesLine GetDataObject()
		{
			// Serves the business object behind the wages line in parameter 1; fewer than two
			// parameters, or another type there, raises TransactionRowNotFound.
			if (EntInfo.Parameters.Count() >= 2)
				if (EntInfo.Parameters[1] is UIEmployeePaymentEventHourlyWagesLine)
					return
						((UIEmployeePaymentEventHourlyWagesLine)EntInfo.Parameters[1]).BusinessObject;
			throw new HuxleyApplicationException(ExceptionCodes.TransactionRowNotFound);
		}
	}
}
