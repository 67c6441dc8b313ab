namespace VALNEVIK.Huxley.UI.Model.Components.Budget
{
    /// <summary>How an amount entered for a budget is spread over the year's months.</summary>
    public enum BudgetForPeriod
    {
        Monthly,
        Quarterly,
        Half,
        Yearly,
        Divide
    }
}
