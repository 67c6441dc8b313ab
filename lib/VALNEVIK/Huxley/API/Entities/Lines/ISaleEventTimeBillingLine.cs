namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventTimeBillingLine : ISaleEventFinancialLine
    {
        /// <summary>Whether the line has not been recorded with its invoice yet.</summary>
        bool IsNew { get; }
    }
}
