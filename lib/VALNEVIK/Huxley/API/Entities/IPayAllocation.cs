using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One of the bank accounts an employee's pay is split into.</summary>
    public interface IPayAllocation
    {
        IBankingDetails BankingDetails { get; }
    }
}
