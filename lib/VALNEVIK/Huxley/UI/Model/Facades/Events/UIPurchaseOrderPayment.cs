using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase entered on its screen, with the payment its credit terms ask for.</summary>
    public class UIPurchaseOrderPayment : UIPurchaseOrder
    {
        private decimal _paidToday;

        public UIPurchaseOrderPayment()
        {
        }

        public UIPurchaseOrderPayment(IPurchaseOrder businessObject) : base(businessObject)
        {
        }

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
    }
}
