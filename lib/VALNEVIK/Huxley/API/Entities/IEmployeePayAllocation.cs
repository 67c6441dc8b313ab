using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A part of an employee's pay sent to a bank account: a set amount, or a percentage of the net pay.</summary>
    public interface IEmployeePayAllocation
    {
        decimal AllocationAmount { get; set; }
        AllocationType AllocationType { get; set; }
        IBankingDetails BankingDetails { get; }
    }
}
