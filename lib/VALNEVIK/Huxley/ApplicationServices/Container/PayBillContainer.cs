/*
 * Mutable state bag for a pay bill event: the event itself, an optional finance charge line,
 * editability and reconciliation flags, card, memo and account values, screen properties and
 * discount data. Only IsFinanciallyEditable starts true; every other flag starts false, numbers
 * zero, DateOccured at DateTime.MinValue and references null.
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
    public class PayBillContainer : IPayBillContainer
    {
        public IPayBillEvent PayBill { get; set; }
        public IPayBillToPurchaseEventLine FinanceChargeLine { get; set; }
        public bool IsFinanciallyEditable { get; set; } = true;
        public bool HasReconciledLineItem { get; set; }
        public bool IsLinkedToConvertedDeposit { get; set; }
        public bool IsApprovedMatchTransaction { get; set; }
        public string NextEventId { get; set; }
        public int? AccountId { get; set; }
        public IEnumerable<IBaseBusinessEventSummary> PurchaseEventStateSummary { get; set; }
        public bool isFinanceChargeRequired { get; set; }
        public DateTime DateOccured { get; set; }
        public string CardName { get; set; }
        public string Memo { get; set; }
        public int? CategoryId { get; set; }
        /// <summary>
        /// Each of these three pairs a string key with its PropertyObject; an unassigned
        /// KeyValuePair has a null key and a null value.
        /// </summary>
        public KeyValuePair<string, PropertyObject> CreatedByScreen { get; set; }
        public KeyValuePair<string, PropertyObject> IsTaxInclusiveOnScreen { get; set; }
        public KeyValuePair<string, PropertyObject> DiscountCreatedByScreen { get; set; }
        public decimal LineAmount { get; set; }
        public int? LineAccountId { get; set; }
        /// <summary>
        /// Keyed by int, each entry holds a decimal amount with its PurchaseRegisterType; the
        /// dictionary starts null and must be assigned before use.
        /// </summary>
        public Dictionary<int, KeyValuePair<decimal, PurchaseRegisterType>> DiscountList { get; set; }
        public string TransactionsAutoIncrement { get; set; }
    }
}
