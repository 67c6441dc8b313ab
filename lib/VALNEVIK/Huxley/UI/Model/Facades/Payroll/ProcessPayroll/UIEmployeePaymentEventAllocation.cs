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
        public UIEmployeePaymentEventAllocation() : base(new EmployeePaymentEventAllocation())
        {
        }

        public UIEmployeePaymentEventAllocation(IEmployeePaymentEventAllocation allocation) : base(allocation)
        {
        }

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
    }
}
