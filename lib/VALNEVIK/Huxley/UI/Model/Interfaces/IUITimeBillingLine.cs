using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line billing units of an activity (or an item) at a rate.</summary>
    public interface IUITimeBillingLine : IUIFinancialLine, IUIDateLine
    {
        UIActivity Activity { get; set; }
        UIItemActivityLookup ItemActivity { get; set; }
        decimal UnitCount { get; set; }
        decimal UnitAmount { get; set; }
        decimal ItemTotal { get; set; }
        decimal CostOfSales { get; set; }
    }
}
