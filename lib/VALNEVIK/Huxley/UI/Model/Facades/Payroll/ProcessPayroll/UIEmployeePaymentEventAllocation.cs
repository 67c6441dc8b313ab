/*
 * Wraps one part of an employee pay's bank split so a screen can edit its amounts and type; each
 * setter writes through to the allocation and raises a change notice. Clone copies another part
 * into this one field by field and keeps this part's own allocation and banking details objects.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    /// <summary>A part of a pay sent to a bank account, as the screen edits it; an empty one sends nothing.</summary>
    public class UIEmployeePaymentEventAllocation : UIObject<IEmployeePaymentEventAllocation>
    {
        /// <summary>
        /// With no allocation passed in, a new empty allocation is created so BusinessObject is set
        /// from the start.
        /// </summary>
        public UIEmployeePaymentEventAllocation() : base(new EmployeePaymentEventAllocation())
        {
        }

        public UIEmployeePaymentEventAllocation(IEmployeePaymentEventAllocation allocation) : base(allocation)
        {
        }

        /// <summary>
        /// Starts true for every part, including parts wrapped around existing allocations. It is a
        /// plain flag with no change notice, and Clone is the only code here that changes it.
        /// </summary>
        public bool IsEmpty { get; set; } = true;

        public decimal AllocationAmount
        {
            get { return BusinessObject.AllocationAmount; }
            set { BusinessObject.AllocationAmount = value; OnPropertyChanged(nameof(AllocationAmount)); }
        }

        public decimal CalculatedAmount
        {
            get { return BusinessObject.CalculatedAmount; }
            set { BusinessObject.CalculatedAmount = value; OnPropertyChanged(nameof(CalculatedAmount)); }
        }

        public AllocationType AllocationType
        {
            get { return BusinessObject.AllocationType; }
            set { BusinessObject.AllocationType = value; OnPropertyChanged(nameof(AllocationType)); }
        }

        public IBankingDetails BankingDetails => BusinessObject.BankingDetails;

        /// <summary>Takes the split and bank account of another part, and whether it is in use.</summary>
        public void Clone(UIEmployeePaymentEventAllocation source)
        {
            // Each amount goes through its setter, so each raises its own change notice.
            AllocationAmount = source.AllocationAmount;
            CalculatedAmount = source.CalculatedAmount;
            AllocationType = source.AllocationType;
            // The bank details are copied field by field into this part's existing BankingDetails
            // rather than replacing it. A null BankingDetails on either side throws here.
            BankingDetails.AccountName = source.BankingDetails.AccountName;
            BankingDetails.ABAAccountNumber = source.BankingDetails.ABAAccountNumber;
            BankingDetails.AccountNumber = source.BankingDetails.AccountNumber;
            BankingDetails.BankNumber = source.BankingDetails.BankNumber;
            BankingDetails.Detail1 = source.BankingDetails.Detail1;
            BankingDetails.Detail2 = source.BankingDetails.Detail2;
            BankingDetails.Detail3 = source.BankingDetails.Detail3;
            // Copied along with the rest, so cloning an empty part leaves this one empty as well.
            IsEmpty = source.IsEmpty;
        }
    }
}
