namespace VALNEVIK.Huxley.UI.Model.Components.Budget
{
    /// <summary>The financial year budgets are entered for.</summary>
    public enum BudgetFinancialYear
    {
        Current,
        Next
    }
}
