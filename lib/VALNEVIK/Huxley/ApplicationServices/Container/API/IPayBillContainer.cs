using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A supplier payment being entered with what the screen needs around it (its next number for
    /// the account paid from, a blank finance charge line, the states of the supplier's bills) and
    /// what a server save would make with it (a finance charge bill and discounts by bill or order).
    /// </summary>
    public interface IPayBillContainer : IObjectContainer
    {
        IPayBillEvent PayBill { get; set; }
        IPayBillToPurchaseEventLine FinanceChargeLine { get; }
        bool IsFinanciallyEditable { get; }
        bool HasReconciledLineItem { get; }
        bool IsLinkedToConvertedDeposit { get; }
        bool IsApprovedMatchTransaction { get; }
        string NextEventId { get; }
        int? AccountId { get; set; }
        IEnumerable<IBaseBusinessEventSummary> PurchaseEventStateSummary { get; }
        bool isFinanceChargeRequired { get; set; }
        DateTime DateOccured { get; set; }
        string CardName { get; set; }
        string Memo { get; set; }
        int? CategoryId { get; set; }
        KeyValuePair<string, PropertyObject> CreatedByScreen { get; set; }
        KeyValuePair<string, PropertyObject> IsTaxInclusiveOnScreen { get; set; }
        KeyValuePair<string, PropertyObject> DiscountCreatedByScreen { get; set; }
        decimal LineAmount { get; set; }
        int? LineAccountId { get; set; }
        Dictionary<int, KeyValuePair<decimal, PurchaseRegisterType>> DiscountList { get; set; }
        string TransactionsAutoIncrement { get; set; }
    }
}
