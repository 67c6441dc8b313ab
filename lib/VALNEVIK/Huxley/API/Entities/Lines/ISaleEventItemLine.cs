namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventItemLine : ISaleEventFinancialLine
    {
    }
}
