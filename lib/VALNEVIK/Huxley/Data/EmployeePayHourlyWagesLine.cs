using System;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An hourly wages line of a pay; leave paid by it is taken from the entitlement it names (none: the entitlements linked to its category).</summary>
    public class EmployeePayHourlyWagesLine : EmployeePayLine, IEmployeePaymentEventHourlyWagesLine
    {
        [JsonIgnore]
        public int HourlyWagesPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; Type = PayrollCategoryType.Wages; }
        }

        public int? EntitlementPayrollCategoryId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
