/*
 * Employee card that adds pay allocations keyed by int, a pay method and payroll details to ICard.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IEmployee : ICard
    {
        IDictionary<int, IEmployeePayAllocation> PayAllocations { get; }
        PayMethod PaymentMethod { get; set; }
        VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePayrollDetails PayrollDetails { get; }
    }
}
