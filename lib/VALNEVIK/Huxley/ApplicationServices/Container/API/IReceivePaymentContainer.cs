using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A customer payment being entered with what the screen needs around it (its next number,
    /// blank finance charge sale and lines, the customer's open sales) and what it saves with it
    /// (a finance charge sale and discounts, each with the sale it applies to and whether that is an order).
    /// </summary>
    public interface IReceivePaymentContainer : IObjectContainer
    {
        IReceivePaymentEvent ReceivePayment { get; set; }
        bool IsFinanciallyEditable { get; }
        bool? IsLinkedToConvertedDeposit { get; }
        ISaleEvent NewSaleEvent { get; }
        ISaleEventLine NewSaleEventLine { get; }
        IReceivePaymentToSaleEventLine NewFinanceChargeLine { get; }
        string NextEventId { get; }
        ICardSaleSummary CardSaleSummary { get; }
        IList<int> UnPurgeTransactionIds { get; }
        ISaleEvent financeCharge { get; set; }
        Dictionary<ISaleEvent, KeyValuePair<int, bool>> SaleDiscount { get; set; }
        string BUSINESSEVENTPROPERTY_CREATEDBYSCREEN { get; set; }
        string BUSINESSEVENTPROPERTY_ISTAXINCLUSIVEONSCREEN { get; set; }
        string CardName { get; set; }
        string SettleMemoText { get; set; }
        int SettleReturnsandCreditsWindowID { get; set; }
        bool IsApplyToSale { get; set; }
    }
}
