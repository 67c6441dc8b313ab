using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IEmployee : ICard
    {
        IDictionary<int, IPayAllocation> PayAllocations { get; }
        PayMethod PaymentMethod { get; }
        VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePayrollDetails PayrollDetails { get; }
    }
}
