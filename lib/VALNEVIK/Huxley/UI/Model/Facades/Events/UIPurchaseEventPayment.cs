using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase bill entered on its screen, with the payment its credit terms ask for.</summary>
    public class UIPurchaseEventPayment : UIEntity<IPurchaseEvent>, IUIPurchaseTerms
    {
        public UIPurchaseEventPayment()
        {
        }

        public UIPurchaseEventPayment(IPurchaseEvent businessObject) : base(businessObject)
        {
        }

        private UICreditTerms _creditTerms;

        public bool IsInEditTemplateMode { get; set; }

        public UICreditTerms CreditTerms => _creditTerms ?? (_creditTerms = new UICreditTerms(BusinessObject.CreditTerms));

        public DateTime DiscountDate => CreditTerms.DiscountDate(BusinessObject.DateOccurred);

        public DateTime DueDate => CreditTerms.DueDate(BusinessObject.DateOccurred);

        public IUIAmount DiscountAmount => new UIAmount(Math.Round(BusinessObject.TotalAmount * CreditTerms.DiscountForEarlyPayment / 100, 2));

        public decimal MonthFinanceCharge => CreditTerms.ChargeForLatePayment;

        /// <summary>What is paid to the supplier as the bill is recorded, in the file's currency.</summary>
        public decimal PaidToday { get; set; }

        public decimal PaidTodayForeign { get; set; }
    }
}
