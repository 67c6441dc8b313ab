/*
 * A plain property bag that carries one employee pay between the pay employee screen and its
 * context. It holds the pay, the employee, the balance of the paying account, the editing flags
 * and the next event number.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class PayEmployeeContainer : IPayEmployeeContainer
    {
        public IEmployeePaymentEvent EmployeePaymentEvent { get; set; }
        public bool IsFinancialEditable { get; set; }
        public bool IsJournalTransactionHasReconciled { get; set; }
        public IEmployee Employee { get; set; }
        public IAccountBalance AccountBalance { get; set; }
        public string NextEventId { get; set; }
        public EtpCodeType? EtpReasonCode { get; set; }
    }
}
