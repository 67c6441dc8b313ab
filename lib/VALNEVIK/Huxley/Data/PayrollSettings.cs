/*
 * Holds the payroll settings as one record: default category and superannuation fund ids, the
 * current payroll year, the pay run in progress and the super rate assistant's state. IsNew is
 * true while Id is 0.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class PayrollSettings : IPayrollSettings
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public SuperRateAssistantState SuperRateAssistantExecutionState { get; set; }
        public int? DefaultSuperannuationFundId { get; set; }
        public int DefaultGrossHoursPayrollCategoryId { get; set; }
        public int? ActivePayRunId { get; set; }
        public int CurrentYear { get; set; }
        public int DefaultHourlyWagesPayrollCategoryId { get; set; }
        public int DefaultFederalHoursPayrollCategoryId { get; set; }
    }
}
