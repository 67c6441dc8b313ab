namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The kinds of payroll category that can count as taxable wages for payroll tax.</summary>
    public enum StatePayrollTaxPayrollCategoryType
    {
        WagesPayrollCategory,
        SuperExpensePayrollCategory,
        SuperDeductionAfterTaxPayrollCategory,
        SuperLumpSumPayrollCategory,
    }
}
