using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A sale order entered on its screen, with the deposit paid with it: how it is paid and
    /// whether it goes to the bank or to undeposited funds.
    /// </summary>
    public class UISaleOrderPayment : UISaleOrder
    {
        private UIPaymentDetails _paymentDetails;
        private bool _isBankAccount;
        private decimal _paidToday;
        private decimal? _paidTodayForeign;

        public UISaleOrderPayment()
        {
        }

        public UISaleOrderPayment(ISaleOrder businessObject) : base(businessObject)
        {
        }

        public UIPaymentDetails PaymentDetails
        {
            get { return _paymentDetails; }
            set { _paymentDetails = value; OnPropertyChanged(nameof(PaymentDetails)); }
        }

        /// <summary>Whether the customer's card keeps the payment details entered here.</summary>
        public bool UpdateCustomerPaymentDetails { get; set; }

        public bool IsEditPaymentMethodAllowed { get; set; }

        /// <summary>Whether the deposit goes to the bank account; otherwise to undeposited funds.</summary>
        public bool IsBankAccount
        {
            get { return _isBankAccount; }
            set { _isBankAccount = value; OnPropertyChanged(nameof(IsBankAccount)); OnPropertyChanged(nameof(IsUndepositedFund)); }
        }

        public bool IsUndepositedFund
        {
            get { return !_isBankAccount; }
            set { IsBankAccount = !value; }
        }

        public string BankAccountName { get; set; }

        public string UndepositedFundBankAccount { get; set; }

        /// <summary>The deposit paid now, with the order.</summary>
        public decimal PaidToday
        {
            get { return _paidToday; }
            set { _paidToday = value; OnPropertyChanged(nameof(PaidToday)); OnPropertyChanged(nameof(BalanceDue)); }
        }

        public decimal? PaidTodayForeign
        {
            get { return _paidTodayForeign; }
            set { _paidTodayForeign = value; OnPropertyChanged(nameof(PaidTodayForeign)); }
        }

        /// <summary>The deposits paid on the order before.</summary>
        public decimal PaidToDate => BusinessObject.PaidToDate.Value;

        public decimal PaidToDateForeign => BusinessObject.PaidToDateForeign;

        public decimal BalanceDue => Amount.Value - PaidToDate - PaidToday;

        protected override void OnTotalsChanged()
        {
            base.OnTotalsChanged();
            OnPropertyChanged(nameof(BalanceDue), true);
        }
    }
}
