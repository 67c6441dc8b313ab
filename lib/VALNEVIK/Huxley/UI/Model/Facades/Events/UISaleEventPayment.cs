using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A sale invoice entered on its screen, with the payment its credit terms ask for.</summary>
    public class UISaleEventPayment : UIEntity<ISaleEvent>, IUISaleTerms
    {
        public UISaleEventPayment()
        {
        }

        public UISaleEventPayment(ISaleEvent businessObject) : base(businessObject)
        {
        }

        private UICreditTerms _creditTerms;

        public bool IsInEditTemplateMode { get; set; }

        public UICreditTerms CreditTerms => _creditTerms ?? (_creditTerms = new UICreditTerms(BusinessObject.CreditTerms));

        public DateTime DiscountDate => CreditTerms.DiscountDate(BusinessObject.DateOccurred);

        public DateTime DueDate => CreditTerms.DueDate(BusinessObject.DateOccurred);

        public IUIAmount DiscountAmount => new UIAmount(Math.Round(BusinessObject.TotalAmount * CreditTerms.DiscountForEarlyPayment / 100, 2));

        public decimal MonthFinanceCharge => CreditTerms.ChargeForLatePayment;

        /// <summary>What the customer pays as the invoice is recorded, in the file's currency.</summary>
        public decimal PaidToday { get; set; }

        public decimal PaidTodayForeign { get; set; }

        /// <summary>The amount paid today in the sale's own currency.</summary>
        public decimal PaidTodayProxy => BusinessObject.IsForeignSale ? PaidTodayForeign : PaidToday;
    }
}
