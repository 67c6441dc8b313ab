/*
 * Describes a superannuation fund record as an aggregate root: its product identity, contact
 * details, employer membership number, and the bank account and electronic service address used to
 * pay it. Every member is a settable string or flag, so the interface enforces no rule that any of
 * them is filled.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A superannuation fund that employees pay into.</summary>
    public interface ISuperannuationFund : IAggregateRoot
    {
        string Description { get; set; }
        string SuperProductId { get; set; }
        string ContactPhoneNumber { get; set; }
        string Website { get; set; }
        string EmployerMembershipNumber { get; set; }
        SuperannuationFundType FundType { get; set; }
        string SuperProductName { get; set; }
        string SuperProductAbn { get; set; }
        string SuperFundIdentifier { get; set; }
        bool IsPaySuperFund { get; set; }
        string BankNumber { get; set; }
        string AccountNumber { get; set; }
        string ElectronicServiceAddress { get; set; }
        string FundAddress { get; set; }
    }
}
