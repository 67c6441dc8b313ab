using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase bill being entered, with its lines by kind: headings, subtotals, items (on an item layout, or a hybrid one) and other amounts.</summary>
    public class UIPurchaseEvent : UIEnterPurchase<IPurchaseEvent, UIPurchaseEventLineBase>
    {
        public UIPurchaseEvent()
        {
        }

        public UIPurchaseEvent(IPurchaseEvent businessObject) : base(businessObject)
        {
        }

        public override string PurchaseType => "Bill";

        public IPurchaseEvent Source => BusinessObject;

        /// <summary>The account the bill's lines take when none is chosen.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        public UICard CardEntity
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        public string SupplierInvoiceIdentifier
        {
            get { return SupplierInvoiceNumber; }
            set { SupplierInvoiceNumber = value; }
        }

        public int? ForeignCurrencyId
        {
            get { return BusinessObject.ForeignCurrencyId; }
            set { BusinessObject.ForeignCurrencyId = value; OnPropertyChanged(nameof(ForeignCurrencyId)); }
        }

        public decimal? CurrencyExchangeRate
        {
            get { return BusinessObject.CurrencyExchangeRate; }
            set { BusinessObject.CurrencyExchangeRate = value; OnPropertyChanged(nameof(CurrencyExchangeRate)); }
        }

        public bool IsReversal => BusinessObject.IsReversal;

        public bool TaxablePaymentsReporting
        {
            get { return BusinessObject.TaxablePaymentsReporting; }
            set { BusinessObject.TaxablePaymentsReporting = value; OnPropertyChanged(nameof(TaxablePaymentsReporting)); }
        }

        /// <summary>What has been paid or settled on the bill.</summary>
        public decimal PaidToDate => BusinessObject.PaidToDate.Value;

        public decimal PaidToDateForeign => BusinessObject.PaidToDateForeign;

        /// <summary>What is still owed once the bill is recorded with what is paid on it now.</summary>
        public decimal BalanceDue => Amount.Value - PaidToDate - PaidToday;

        private decimal _paidToday;

        /// <summary>What is paid on the bill as it is recorded.</summary>
        public decimal PaidToday
        {
            get { return _paidToday; }
            set { _paidToday = value; OnPropertyChanged(nameof(PaidToday)); OnPropertyChanged(nameof(BalanceDue)); }
        }

        public decimal PaidTodayForeign { get; set; }

        /// <summary>Whether what is paid now comes out of the bank account, else the electronic payments account.</summary>
        public bool IsBankAccount { get; set; }

        public bool IsElectronicPayment { get; set; }

        /// <summary>The order the bill is made from, whose deposits it keeps.</summary>
        public IPurchaseOrder ConvertedFromOrder { get; set; }

        public IPurchaseQuote ConvertedFromQuote { get; set; }

        protected override UIPurchaseEventLineBase WrapLine(IPurchaseLineBase line)
        {
            switch (line.LineType)
            {
                case EnterPurchasesLineTypes.Header:
                    return new UIPurchaseEventHeaderLine((IPurchaseEventHeaderLine)line);
                case EnterPurchasesLineTypes.SubTotal:
                    return new UIPurchaseEventSubTotalLine((IPurchaseEventSubTotalLine)line);
                case EnterPurchasesLineTypes.Transaction:
                    if (line is IPurchaseEventItemLine && (EnterPurchasesLayoutType == LayoutType.Item || EnterPurchasesLayoutType == LayoutType.Items || line.ItemId.HasValue))
                    {
                        return new UIPurchaseEventItemLine((IPurchaseEventItemLine)line);
                    }
                    break;
            }
            return new UIPurchaseEventLine((IPurchaseEventFinancialLine)line);
        }
    }
}
