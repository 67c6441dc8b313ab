using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line of a liability payment: the payroll category paid, the amount, and the recorded pays it was accrued by.</summary>
    public interface IPayLiabilityEventLineBase
    {
        int PayrollCategoryId { get; }
        decimal Amount { get; }
        List<int> EmployeePaymentEventIds { get; }
    }
}
