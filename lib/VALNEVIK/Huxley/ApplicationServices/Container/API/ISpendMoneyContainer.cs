using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A payment being entered, with what the screen needs around it: the paying account and its balance, numbering, the recurring source and the rules.</summary>
    public interface ISpendMoneyContainer : IObjectContainer
    {
        ICashPaymentEvent CashPaymentEvent { get; set; }
        bool IsInEditTemplateMode { get; set; }
        bool IsReadyForReconciliation { get; set; }
        int ActionId { get; set; }
        bool UpdateTemplateOnSave { get; set; }
        int? AccountId { get; }
        decimal? AccountBalance { get; }
        string NextEventId { get; }
        string LastReverseId { get; }
        bool UseCustomNumber { get; }
        string CustomNumber { get; }
        ICashPaymentEventLineBase NewEventLine { get; }
        IEnumerable<IBusinessRuleDescriptor> CashPaymentRules { get; }
        bool IsFinanciallyEditable { get; }
        bool IsJournalTransactionWithReconciledLine { get; }
        bool IsApprovedMatchTransaction { get; }
    }
}
