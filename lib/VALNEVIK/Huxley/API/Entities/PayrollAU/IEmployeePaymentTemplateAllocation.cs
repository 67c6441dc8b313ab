using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A part of a pay in a pay run to be sent to a bank account: a set amount or a percentage of the net pay.</summary>
    public interface IEmployeePaymentTemplateAllocation
    {
        decimal AllocationAmount { get; set; }
        AllocationType AllocationType { get; set; }
        IBankingDetails BankingDetails { get; set; }
    }
}
