/*
 * Binds one month of an activity's time-billing register. Month is read-only. Sales, CostOfSales
 * and Units write into the wrapped register first and then raise PropertyChanged, so listeners
 * already see the new value when they react.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UITimeBillingTaskRegister : UIObject<ITimeBillingTaskRegister>
    {
        public UITimeBillingTaskRegister()
        {
        }

        public UITimeBillingTaskRegister(ITimeBillingTaskRegister register) : base(register)
        {
        }

        /// <summary>
        /// There is no setter, so the month a row stands for is fixed by the wrapped register.
        /// </summary>
        public int Month => BusinessObject.Month;

        public decimal Sales
        {
            get { return BusinessObject.Sales; }
            set { BusinessObject.Sales = value; OnPropertyChanged(nameof(Sales)); }
        }

        public decimal CostOfSales
        {
            get { return BusinessObject.CostOfSales; }
            set { BusinessObject.CostOfSales = value; OnPropertyChanged(nameof(CostOfSales)); }
        }

        public decimal Units
        {
            get { return BusinessObject.Units; }
            set { BusinessObject.Units = value; OnPropertyChanged(nameof(Units)); }
        }
    }
}
