namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleQuote : ISaleBase
    {
    }
}
