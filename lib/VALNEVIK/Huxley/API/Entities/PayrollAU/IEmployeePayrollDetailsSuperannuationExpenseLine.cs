namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employer superannuation line of standard pay.</summary>
    public interface IEmployeePayrollDetailsSuperannuationExpenseLine : IEmployeePayrollDetailsLineBase
    {
        int SuperannuationExpensePayrollCategoryId { get; set; }
    }
}
