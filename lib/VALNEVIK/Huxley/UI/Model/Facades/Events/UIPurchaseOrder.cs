using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase order being entered, with its lines by kind: headings, subtotals, items (on an item layout, or a hybrid one) and other amounts.</summary>
    public class UIPurchaseOrder : UIEnterPurchase<IPurchaseOrder, UIPurchaseOrderLineBase>
    {
        public UIPurchaseOrder()
        {
        }

        public UIPurchaseOrder(IPurchaseOrder businessObject) : base(businessObject)
        {
        }

        private decimal _paidToday;

        public override string PurchaseType => "Order";

        public UICard CardEntity
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        public int? ForeignCurrencyId
        {
            get { return BusinessObject.ForeignCurrencyId; }
            set { BusinessObject.ForeignCurrencyId = value; OnPropertyChanged(nameof(ForeignCurrencyId)); }
        }

        /// <summary>The code of the order's foreign currency; null for the file's own.</summary>
        public string ForeignCurrencyCode
        {
            get
            {
                ICurrency currency;
                return BusinessObject.ForeignCurrencyId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.ForeignCurrencyId.Value, out currency) ? currency.Code : null;
            }
        }

        public decimal? CurrencyExchangeRate
        {
            get { return BusinessObject.CurrencyExchangeRate; }
            set { BusinessObject.CurrencyExchangeRate = value; OnPropertyChanged(nameof(CurrencyExchangeRate)); }
        }

        public bool IsTaxExclusive => !IsTaxInclusive;

        /// <summary>The deposits paid on the order before.</summary>
        public decimal PaidToDate => BusinessObject.PaidToDate.Value;

        public decimal PaidToDateForeign => BusinessObject.PaidToDateForeign;

        /// <summary>A deposit paid on the order as it is recorded.</summary>
        public decimal PaidToday
        {
            get { return _paidToday; }
            set { _paidToday = value; OnPropertyChanged(nameof(PaidToday)); OnPropertyChanged(nameof(BalanceDue)); }
        }

        public decimal PaidTodayForeign { get; set; }

        /// <summary>What is still owed on the order once the deposits are paid.</summary>
        public decimal BalanceDue => Amount.Value - PaidToDate - PaidToday;

        /// <summary>Whether the deposit comes out of the bank account, else the electronic payments account.</summary>
        public bool IsBankAccount { get; set; }

        public bool IsElectronicPayment { get; set; }

        /// <summary>Made from a quote or a sale.</summary>
        public bool IsConverted { get; set; }

        /// <summary>The items received on the order so far.</summary>
        public IReceiveItemEvent ReceiveItemEvent { get; set; }

        public bool HasReceivedSomeItem => ReceiveItemEvent != null || BusinessObject.Lines.Any(l => l.Received != 0);

        /// <summary>The order whose items are received.</summary>
        public IPurchaseOrder ConvertedFromOrder { get; set; }

        public string BankAccountName { get; set; }

        public string ElectronicPaymentBankAccount { get; set; }

        /// <summary>Puts the order's lines on the record as the lines of what is received.</summary>
        public void GeneratePurchaseOrderLines(IEnumerable<IPurchaseLineBase> lines)
        {
            foreach (var line in lines ?? Enumerable.Empty<IPurchaseLineBase>())
            {
                BusinessObject.PurchaseLines.Add(line);
            }
            InjectBusinessObject(BusinessObject);
        }

        protected override UIPurchaseOrderLineBase WrapLine(IPurchaseLineBase line)
        {
            switch (line.LineType)
            {
                case EnterPurchasesLineTypes.Header:
                    return new UIPurchaseOrderHeaderLine((IPurchaseOrderHeaderLine)line);
                case EnterPurchasesLineTypes.SubTotal:
                    return new UIPurchaseOrderSubTotalLine((IPurchaseOrderSubTotalLine)line);
                case EnterPurchasesLineTypes.Freight:
                    return new UIPurchaseOrderFreightLine((IPurchaseOrderFreightLine)line);
                case EnterPurchasesLineTypes.Transaction:
                    if (line is IPurchaseOrderItemLine && (EnterPurchasesLayoutType == LayoutType.Item || EnterPurchasesLayoutType == LayoutType.Items || line.ItemId.HasValue))
                    {
                        return new UIPurchaseOrderItemLine((IPurchaseOrderItemLine)line);
                    }
                    break;
            }
            return new UIPurchaseOrderLine((IPurchaseOrderFinancialLine)line);
        }
    }
}
