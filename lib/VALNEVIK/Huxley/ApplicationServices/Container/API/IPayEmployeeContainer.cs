using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The pay employee screen's records: the pay, its employee and account, and what the rules say of it.</summary>
    public interface IPayEmployeeContainer : IObjectContainer
    {
        IEmployeePaymentEvent EmployeePaymentEvent { get; set; }
        bool IsFinancialEditable { get; }
        bool IsJournalTransactionHasReconciled { get; }
        IEmployee Employee { get; }
        IAccountBalance AccountBalance { get; }
        string NextEventId { get; }
        EtpCodeType? EtpReasonCode { get; }
    }
}
