namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>One employee's pay in a pay run being processed.</summary>
    public interface IEmployeePaymentTemplate
    {
        int EmployeeId { get; }
    }
}
