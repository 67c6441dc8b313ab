namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    /// <summary>An activity's sales, cost of sales and units of one month.</summary>
    public interface ITimeBillingTaskRegister
    {
        int Month { get; }
        decimal Sales { get; set; }
        decimal CostOfSales { get; set; }
        decimal Units { get; set; }
    }
}
