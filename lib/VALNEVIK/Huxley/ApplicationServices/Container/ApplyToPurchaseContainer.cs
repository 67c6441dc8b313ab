/*
 * Carries the data for applying a purchase return to a purchase: the settle event, the linked
 * purchase, an optional finance charge line and the header fields for date, account, card, memo
 * and category. Screen-sourced values are held as pairs of a string and a PropertyObject.
 * Discounts are kept per integer key, each with an amount and a register type.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ApplyToPurchaseContainer : IApplyToPurchaseContainer
    {
        public ISettlePurchaseReturnEvent SettleEvent { get; set; }
        public IPurchaseEvent LinkedPurchase { get; set; }
        public ISettlePurchaseReturnToPurchaseEventLine FinanceChargeLine { get; set; }
        /// <summary>
        /// Nullable, so an unknown editability stays distinct from true or false.
        /// </summary>
        public bool? IsFinanciallyEditable { get; set; }
        public string NextEventId { get; set; }
        public bool isFinanceChargeRequired { get; set; }
        public DateTime DateOccured { get; set; }
        public int? AccountId { get; set; }
        public string CardName { get; set; }
        public int CardId { get; set; }
        public string Memo { get; set; }
        public int? CategoryId { get; set; }
        public KeyValuePair<string, PropertyObject> CreatedByScreen { get; set; }
        public KeyValuePair<string, PropertyObject> IsTaxInclusiveOnScreen { get; set; }
        public KeyValuePair<string, PropertyObject> DiscountCreatedByScreen { get; set; }
        public decimal LineAmount { get; set; }
        /// <summary>
        /// The foreign amount is nullable while LineAmount is not, so a local amount is always
        /// present and a foreign one may be absent.
        /// </summary>
        public decimal? LineAmountForeign { get; set; }
        public int LineAccountId { get; set; }
        /// <summary>
        /// Each key maps to one amount and register type pair; calling Add with a key that is
        /// already present throws, while the indexer overwrites the old pair.
        /// </summary>
        public Dictionary<int, KeyValuePair<decimal, PurchaseRegisterType>> DiscountList { get; set; }
        public string TransactionsAutoIncrement { get; set; }
    }
}
