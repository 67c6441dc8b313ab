namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employer expense line of standard pay.</summary>
    public interface IEmployeePayrollDetailsExpenseLine : IEmployeePayrollDetailsLineBase
    {
        int ExpensePayrollCategoryId { get; set; }
    }
}
