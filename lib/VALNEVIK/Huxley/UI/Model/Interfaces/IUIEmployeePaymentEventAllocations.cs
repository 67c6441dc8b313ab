using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>How a recorded pay is split across up to three bank accounts, as its banking screen edits it.</summary>
    public interface IUIEmployeePaymentEventAllocations
    {
        UIEmployeePaymentEventAllocation PaymentAllocation1 { get; set; }
        UIEmployeePaymentEventAllocation PaymentAllocation2 { get; set; }
        UIEmployeePaymentEventAllocation PaymentAllocation3 { get; set; }
    }
}
