using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A supplier's debit being applied to their bills and orders, with what is needed to raise the
    /// finance charge bill it pays and the discounts taken (each settled by the debit's settlement).
    /// </summary>
    public interface IApplyToPurchaseContainer : IObjectContainer
    {
        ISettlePurchaseReturnEvent SettleEvent { get; set; }
        IPurchaseEvent LinkedPurchase { get; set; }
        ISettlePurchaseReturnToPurchaseEventLine FinanceChargeLine { get; set; }
        bool? IsFinanciallyEditable { get; set; }
        string NextEventId { get; set; }
        bool isFinanceChargeRequired { get; set; }
        DateTime DateOccured { get; set; }
        int? AccountId { get; set; }
        string CardName { get; set; }
        int CardId { get; set; }
        string Memo { get; set; }
        int? CategoryId { get; set; }
        KeyValuePair<string, PropertyObject> CreatedByScreen { get; set; }
        KeyValuePair<string, PropertyObject> IsTaxInclusiveOnScreen { get; set; }
        KeyValuePair<string, PropertyObject> DiscountCreatedByScreen { get; set; }
        decimal LineAmount { get; set; }
        decimal? LineAmountForeign { get; set; }
        int LineAccountId { get; set; }
        /// <summary>The discount taken on each bill or order, by its id.</summary>
        Dictionary<int, KeyValuePair<decimal, PurchaseRegisterType>> DiscountList { get; set; }
        string TransactionsAutoIncrement { get; set; }
    }
}
