namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employer expense line of a pay, posted to its expense account and owed on its payable account.</summary>
    public interface IEmployeePaymentTemplateExpenseLine : IEmployeePaymentTemplateLineBase
    {
        int ExpensePayrollCategoryId { get; set; }
        int ExpenseAccountId { get; set; }
    }
}
