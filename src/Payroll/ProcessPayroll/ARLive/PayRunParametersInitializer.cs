/*
 * Replaces unset pay run dates (DateTime.MinValue) with defaults based on the client's today. It
 * changes the given instance and returns it, so calls can be chained.
 */
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCommon.ARLive;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public static class PayRunParametersInitializer
    {
        public static IPayRunParameters Normalize(this IPayRunParameters parameters)
        {
            var today = Huxley.Utilities.DateUtility.TodayForClient();
            // Set Payment Date
            if (parameters.PaymentDate == DateTime.MinValue)
            {
                parameters.PaymentDate = today;
            }

            // Set PayPeriodEnd
            if (parameters.PayPeriodEnd == DateTime.MinValue)
            {
                parameters.PayPeriodEnd = today;
            }

            // Set PayPeriodStart
            if (parameters.PayPeriodStart == DateTime.MinValue)
            {
                // This runs after PayPeriodEnd has been defaulted, so a defaulted end date is used
                // to derive the start. It reads parameters.Filter, so Filter must be set whenever
                // the start date is unset.
                parameters.PayPeriodStart = SelectPayPeriodController.GetPayPeriodStartDate(parameters.PayPeriodEnd, parameters.Filter.PaymentFrequency);
            }

            return parameters;
        }
    }
}
