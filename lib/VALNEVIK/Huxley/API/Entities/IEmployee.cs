using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IEmployee : ICard
    {
        IList<IPayAllocation> PayAllocations { get; }
        VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePayrollDetails PayrollDetails { get; }
    }
}
