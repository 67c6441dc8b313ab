/*
 * Payroll settings kept as an aggregate root, all read-write. The default fund and active pay run
 * ids are nullable, so either can be unset, while the default category ids and current year are
 * plain ints.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The company file's payroll settings.</summary>
    public interface IPayrollSettings : IAggregateRoot
    {
        SuperRateAssistantState SuperRateAssistantExecutionState { get; set; }
        int? DefaultSuperannuationFundId { get; set; }
        int DefaultGrossHoursPayrollCategoryId { get; set; }
        int? ActivePayRunId { get; set; }
        int CurrentYear { get; set; }
        int DefaultHourlyWagesPayrollCategoryId { get; set; }
        int DefaultFederalHoursPayrollCategoryId { get; set; }
    }
}
