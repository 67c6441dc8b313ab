using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A quote: prices offered to a customer; it posts nothing.</summary>
    public class SaleQuote : Sale, ISaleQuote
    {
    }
}
