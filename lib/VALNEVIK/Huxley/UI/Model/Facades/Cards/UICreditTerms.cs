using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICreditTerms : UIObject<ICreditTerms>
    {
        public UICreditTerms()
        {
        }

        public UICreditTerms(ICreditTerms creditTerms) : base(creditTerms)
        {
        }

        public PaymentTermsType PaymentType
        {
            get { return BusinessObject.PaymentType; }
            set { BusinessObject.PaymentType = value; OnPropertyChanged(nameof(PaymentType)); }
        }

        public int NumberOfDaysForBalanceDue
        {
            get { return BusinessObject.NumberOfDaysForBalanceDue; }
            set { BusinessObject.NumberOfDaysForBalanceDue = value; OnPropertyChanged(nameof(NumberOfDaysForBalanceDue)); }
        }

        public int NumberOfDaysForDiscount
        {
            get { return BusinessObject.NumberOfDaysForDiscount; }
            set { BusinessObject.NumberOfDaysForDiscount = value; OnPropertyChanged(nameof(NumberOfDaysForDiscount)); }
        }

        public decimal DiscountForEarlyPayment
        {
            get { return BusinessObject.DiscountForEarlyPayment; }
            set { BusinessObject.DiscountForEarlyPayment = value; OnPropertyChanged(nameof(DiscountForEarlyPayment)); }
        }

        public decimal ChargeForLatePayment
        {
            get { return BusinessObject.ChargeForLatePayment; }
            set { BusinessObject.ChargeForLatePayment = value; OnPropertyChanged(nameof(ChargeForLatePayment)); }
        }
    }
}
