/*
 * Mutable state for a receive payment event, with a new sale event and line, a finance charge
 * line, a card sale summary, purge ids, sale discounts, screen property strings and settle
 * options. IsFinanciallyEditable starts true, and IsLinkedToConvertedDeposit is nullable and
 * starts null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ReceivePaymentContainer : IReceivePaymentContainer
    {
        public IReceivePaymentEvent ReceivePayment { get; set; }
        public bool IsFinanciallyEditable { get; set; } = true;
        public bool? IsLinkedToConvertedDeposit { get; set; }
        public ISaleEvent NewSaleEvent { get; set; }
        public ISaleEventLine NewSaleEventLine { get; set; }
        public IReceivePaymentToSaleEventLine NewFinanceChargeLine { get; set; }
        public string NextEventId { get; set; }
        public ICardSaleSummary CardSaleSummary { get; set; }
        public IList<int> UnPurgeTransactionIds { get; set; }
        public ISaleEvent financeCharge { get; set; }
        /// <summary>
        /// Keyed by sale event; each value pairs an int with a bool, and the dictionary starts
        /// null.
        /// </summary>
        public Dictionary<ISaleEvent, KeyValuePair<int, bool>> SaleDiscount { get; set; }
        /// <summary>
        /// Plain string properties, null until assigned.
        /// </summary>
        public string BUSINESSEVENTPROPERTY_CREATEDBYSCREEN { get; set; }
        public string BUSINESSEVENTPROPERTY_ISTAXINCLUSIVEONSCREEN { get; set; }
        public string CardName { get; set; }
        public string SettleMemoText { get; set; }
        public int SettleReturnsandCreditsWindowID { get; set; }
        public bool IsApplyToSale { get; set; }
    }
}
