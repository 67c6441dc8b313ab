namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A month's activity and adjustment, as they add up into the year's thirteenth period.</summary>
    public class RegisterPeriodAmounts
    {
        public decimal? Activity { get; set; }
        public decimal? Adjustment { get; set; }
    }
}
