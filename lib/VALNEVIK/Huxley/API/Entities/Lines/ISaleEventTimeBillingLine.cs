namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventTimeBillingLine : ISaleEventFinancialLine
    {
    }
}
