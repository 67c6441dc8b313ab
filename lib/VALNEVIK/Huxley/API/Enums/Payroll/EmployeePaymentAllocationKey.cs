namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The bank accounts a pay can be split across, in the order they are paid.</summary>
    public enum EmployeePaymentAllocationKey
    {
        Allocation1 = 1,
        Allocation2 = 2,
        Allocation3 = 3,
    }
}
