using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A part of a recorded pay sent to a bank account: how it is set, what it came to, and the account.</summary>
    public interface IEmployeePaymentEventAllocation
    {
        decimal AllocationAmount { get; set; }
        decimal CalculatedAmount { get; set; }
        AllocationType AllocationType { get; set; }
        IBankingDetails BankingDetails { get; }
    }
}
