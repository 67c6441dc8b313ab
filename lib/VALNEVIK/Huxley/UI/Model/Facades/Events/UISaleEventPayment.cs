using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A sale invoice entered on its screen, with the payment taken with it (how it is paid and
    /// whether it goes to the bank or to undeposited funds), its payment schedule, and the order
    /// or quote it was made from.
    /// </summary>
    public class UISaleEventPayment : UISaleEvent
    {
        private UIPaymentDetails _paymentDetails;
        private bool _isBankAccount;
        private decimal _paidToday;
        private decimal? _paidTodayForeign;

        public UISaleEventPayment()
        {
        }

        public UISaleEventPayment(ISaleEvent businessObject) : base(businessObject)
        {
        }

        public ISaleOrder ConvertedFromOrder { get; set; }

        public ISaleQuote ConvertedFromQuote { get; set; }

        /// <summary>The receivables account the invoice is owed on.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        /// <summary>1 when the invoice can be paid online, 0 when not.</summary>
        public new int? OnlinePaymentMethod
        {
            get { return BusinessObject.OnlinePaymentMethod; }
            set { BusinessObject.OnlinePaymentMethod = value; OnPropertyChanged(nameof(OnlinePaymentMethod)); }
        }

        public bool IsForeignSale => BusinessObject.IsForeignSale;

        public string ForeignCurrencyCode => BusinessObject.ForeignCurrencyCode;

        public UIPaymentDetails PaymentDetails
        {
            get { return _paymentDetails; }
            set { _paymentDetails = value; OnPropertyChanged(nameof(PaymentDetails)); }
        }

        /// <summary>Whether the customer's card keeps the payment details entered here.</summary>
        public bool UpdateCustomerPaymentDetails { get; set; }

        public bool IsEditPaymentMethodAllowed { get; set; }

        /// <summary>Whether the payment goes to the bank account; otherwise to undeposited funds.</summary>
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

        /// <summary>The payment taken now, with the invoice.</summary>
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

        /// <summary>What was paid or credited on the invoice before.</summary>
        public MutableAmount PaidToDate => BusinessObject.PaidToDate;

        public decimal PaidToDateForeign => BusinessObject.PaidToDateForeign;

        public decimal BalanceDue => Amount.Value - PaidToDate.Value - PaidToday;

        /// <summary>The amounts in the invoice's own currency: the foreign currency for a foreign sale.</summary>
        public decimal AmountProxy => IsForeignSale ? Lines.Sum(l => l.AmountForeign ?? 0) : Amount.Value;

        public decimal PaidToDateProxy => IsForeignSale ? PaidToDateForeign : PaidToDate.Value;

        public decimal PaidTodayProxy => IsForeignSale ? PaidTodayForeign ?? 0 : PaidToday;

        protected override void OnTotalsChanged()
        {
            base.OnTotalsChanged();
            OnPropertyChanged(nameof(BalanceDue), true);
        }

        public IList<IInvoicePaymentSchedule> PaymentSchedules => BusinessObject.PaymentSchedules;

        public bool HasPaymentSchedule => BusinessObject.PaymentSchedules.Any();

        public void ReplacePaymentSchedules(IList<IInvoicePaymentSchedule> schedules)
        {
            BusinessObject.PaymentSchedules = schedules;
            OnPropertyChanged(nameof(PaymentSchedules));
        }

        public void ClearPaymentSchedules()
        {
            ReplacePaymentSchedules(new List<IInvoicePaymentSchedule>());
        }

        /// <summary>Whether the schedule's parts no longer add up to what is still owed on the invoice.</summary>
        public bool CheckPaymentScheduleAmountMismatch()
        {
            return HasPaymentSchedule && PaymentSchedules.Sum(s => s.ReceivableAmount) != AmountProxy - PaidToDateProxy;
        }

        /// <summary>Whether a part still open falls due before the invoice's date.</summary>
        public bool CheckPaymentScheduleDueDateInvalid()
        {
            return PaymentSchedules.Any(s => s.ScheduleStatus == InvoicePaymentScheduleStatus.Open && s.DueDate.HasValue && s.DueDate.Value.Date < DateOccurred.Date);
        }
    }
}
