using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleQuote : UIEntity<ISaleQuote>, IUISaleTerms
    {
        public UISaleQuote()
        {
        }

        public UISaleQuote(ISaleQuote businessObject) : base(businessObject)
        {
        }

        private UICreditTerms _creditTerms;

        public bool IsInEditTemplateMode { get; set; }

        public UICreditTerms CreditTerms => _creditTerms ?? (_creditTerms = new UICreditTerms(BusinessObject.CreditTerms));

        public DateTime DiscountDate => CreditTerms.DiscountDate(BusinessObject.DateOccurred);

        public DateTime DueDate => CreditTerms.DueDate(BusinessObject.DateOccurred);

        public IUIAmount DiscountAmount => new UIAmount(Math.Round(BusinessObject.TotalAmount * CreditTerms.DiscountForEarlyPayment / 100, 2));

        public decimal MonthFinanceCharge => CreditTerms.ChargeForLatePayment;
    }
}
