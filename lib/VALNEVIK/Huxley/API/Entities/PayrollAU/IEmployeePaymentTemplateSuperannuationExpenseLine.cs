namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employer superannuation line of a pay.</summary>
    public interface IEmployeePaymentTemplateSuperannuationExpenseLine : IEmployeePaymentTemplateLineBase
    {
        int SuperannuationExpensePayrollCategoryId { get; set; }
        int ExpenseAccountId { get; set; }
    }
}
