/*
 * Wrapper for one allocation of a pay's net pay to a bank account. The allocation amount, the
 * allocation type and the banking details write through to the wrapped allocation, each followed
 * by a change notification. The calculated amount is held only in this wrapper.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A part of a pay going to a bank account: a percentage of the net pay or an amount, and what it comes to.</summary>
    public class UIEmployeePaymentTemplateAllocation : UIObject<IEmployeePaymentTemplateAllocation>
    {
        /// <summary>
        /// Never written to the allocation, so it is lost whenever a new wrapper is built.
        /// </summary>
        private decimal _calculatedAmount;

        public UIEmployeePaymentTemplateAllocation()
        {
        }

        public UIEmployeePaymentTemplateAllocation(IEmployeePaymentTemplateAllocation allocation) : base(allocation)
        {
        }

        public decimal AllocationAmount
        {
            get { return BusinessObject.AllocationAmount; }
            set { BusinessObject.AllocationAmount = value; OnPropertyChanged(nameof(AllocationAmount)); }
        }

        public AllocationType AllocationType
        {
            get { return BusinessObject.AllocationType; }
            set { BusinessObject.AllocationType = value; OnPropertyChanged(nameof(AllocationType)); }
        }

        public string BankNumber
        {
            // The three banking properties read and write the allocation's BankingDetails object,
            // so that object must exist before any of them is used.
            get { return BusinessObject.BankingDetails.BankNumber; }
            set { BusinessObject.BankingDetails.BankNumber = value; OnPropertyChanged(nameof(BankNumber)); }
        }

        public string AccountNumber
        {
            get { return BusinessObject.BankingDetails.AccountNumber; }
            set { BusinessObject.BankingDetails.AccountNumber = value; OnPropertyChanged(nameof(AccountNumber)); }
        }

        public string AccountName
        {
            get { return BusinessObject.BankingDetails.AccountName; }
            set { BusinessObject.BankingDetails.AccountName = value; OnPropertyChanged(nameof(AccountName)); }
        }

        /// <summary>What this part of the net pay comes to.</summary>
        public decimal CalculatedAmount
        {
            get { return _calculatedAmount; }
            // Notifies through InvokeUIPropertyChanged and not through the OnPropertyChanged path
            // the allocation-backed properties use.
            set { _calculatedAmount = value; InvokeUIPropertyChanged(nameof(CalculatedAmount)); }
        }
    }
}
