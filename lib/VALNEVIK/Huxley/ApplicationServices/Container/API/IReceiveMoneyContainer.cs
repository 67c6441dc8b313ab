/*
 * Carries a receipt event and its reset parameters, with settable flags for saving, payment
 * details and template updates. It also exposes read-only values that callers can only read: the
 * next event id, all payment methods, an account balance and the create-from-template action.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A receipt being entered, with what the screen needs around it: its number, balance, payment methods and recurring source.</summary>
    public interface IReceiveMoneyContainer : IObjectContainer
    {
        ICashReceiptEvent CashReceiptEvent { get; set; }
        IReceiveMoneyResetParameters ResetParameters { get; set; }
        bool UpdatePaymentDetails { get; set; }
        bool IsInEditTemplateMode { get; set; }
        bool IsReadyForReconciliation { get; set; }
        int ActionId { get; set; }
        bool UpdateTemplateOnSave { get; set; }
        /// <summary>
        /// Nullable, so a receipt may have no card type set.
        /// </summary>
        CardType? CashReceiptCardType { get; set; }
        /// <summary>
        /// These three flags are read-only and nullable, so null stays distinct from both true and
        /// false.
        /// </summary>
        bool? IsJournalTransactionWithReconciledLine { get; }
        bool? IsApprovedMatchTransaction { get; }
        bool? IsFinanciallyEditable { get; }
        string NextEventId { get; }
        IEnumerable<IPaymentMethod> AllPaymentMethods { get; }
        /// <summary>
        /// Nullable, so a missing balance reads as null and not as zero.
        /// </summary>
        decimal? AccountBalance { get; }
        ICreateFromTemplateAction CreateFromTemplateAction { get; }
    }
}
