/*
 * Holds the state of one cash payment event while it is edited. This covers the event and a new
 * line, template mode, the reconciliation and match flags, the account and its balance, and
 * numbering through the next id, the last reverse id and a custom number. AccountId and
 * AccountBalance are nullable, so they can be left unset.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SpendMoneyContainer : ISpendMoneyContainer
    {
        public ICashPaymentEvent CashPaymentEvent { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public bool IsReadyForReconciliation { get; set; }
        public int ActionId { get; set; }
        public bool UpdateTemplateOnSave { get; set; }
        public int? AccountId { get; set; }
        public decimal? AccountBalance { get; set; }
        public string NextEventId { get; set; }
        public string LastReverseId { get; set; }
        public bool UseCustomNumber { get; set; }
        public string CustomNumber { get; set; }
        public ICashPaymentEventLineBase NewEventLine { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so readers can enumerate the rules before any
        /// are assigned.
        /// </summary>
        public IEnumerable<IBusinessRuleDescriptor> CashPaymentRules { get; set; } = new List<IBusinessRuleDescriptor>();
        /// <summary>
        /// Defaults to true, so a new container is editable until something sets this false.
        /// </summary>
        public bool IsFinanciallyEditable { get; set; } = true;
        public bool IsJournalTransactionWithReconciledLine { get; set; }
        public bool IsApprovedMatchTransaction { get; set; }
    }
}
