namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>
    /// The kind of a payroll category, and the kinds single touch payroll reporting groups them by;
    /// names meaning the same kind share its value.
    /// </summary>
    public enum PayrollCategoryType
    {
        Wages = 1,
        Wage = Wages,
        Superannuation = 2,
        Super = Superannuation,
        SuperannuationExpense = Superannuation,
        Deduction = 3,
        Expense = 4,
        Entitlements = 5,
        TaxDependent = 6,
        Tax = TaxDependent,
        Taxes = TaxDependent,
        AccountingTotal = 7,
        HourlyAccountingTotal = 8,
        SuperannuationDeductionBeforeTax = 10,
        SuperSalarySacrifice = SuperannuationDeductionBeforeTax,
        SuperannuationDeductionAfterTax = 11,
        Allowance = 12,
        LeaveLoading = 13,
        Reportable = 14,
        EmployeeSuperannuation = 15,
        TotalAdjustments = 16,
        Financial = Wages,
    }
}
