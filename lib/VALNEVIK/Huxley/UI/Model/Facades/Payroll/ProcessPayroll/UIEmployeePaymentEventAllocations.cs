namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    /// <summary>The three parts a pay can be split into across bank accounts.</summary>
    public class UIEmployeePaymentEventAllocations
    {
        public UIEmployeePaymentEventAllocation PaymentAllocation1 { get; set; } = new UIEmployeePaymentEventAllocation();
        public UIEmployeePaymentEventAllocation PaymentAllocation2 { get; set; } = new UIEmployeePaymentEventAllocation();
        public UIEmployeePaymentEventAllocation PaymentAllocation3 { get; set; } = new UIEmployeePaymentEventAllocation();
    }
}
