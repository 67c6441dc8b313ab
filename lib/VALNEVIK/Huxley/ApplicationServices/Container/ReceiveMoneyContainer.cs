/*
 * Mutable state for a cash receipt event: reset parameters, payment detail and template update
 * flags, reconciliation state, card type, payment methods, account balance and a
 * create-from-template action.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ReceiveMoneyContainer : IReceiveMoneyContainer
    {
        public ICashReceiptEvent CashReceiptEvent { get; set; }
        public IReceiveMoneyResetParameters ResetParameters { get; set; }
        public bool UpdatePaymentDetails { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public bool IsReadyForReconciliation { get; set; }
        public int ActionId { get; set; }
        public bool UpdateTemplateOnSave { get; set; }
        public CardType? CashReceiptCardType { get; set; }
        /// <summary>
        /// These nullable flags keep an unknown state apart from false; IsFinanciallyEditable here
        /// starts null rather than true.
        /// </summary>
        public bool? IsJournalTransactionWithReconciledLine { get; set; }
        public bool? IsApprovedMatchTransaction { get; set; }
        public bool? IsFinanciallyEditable { get; set; }
        public string NextEventId { get; set; }
        public IEnumerable<IPaymentMethod> AllPaymentMethods { get; set; }
        /// <summary>
        /// Null when no balance has been set, distinct from a zero balance.
        /// </summary>
        public decimal? AccountBalance { get; set; }
        public ICreateFromTemplateAction CreateFromTemplateAction { get; set; }
    }
}
