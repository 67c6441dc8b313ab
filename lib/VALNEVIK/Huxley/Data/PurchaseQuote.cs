using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A quote asked of the supplier; it posts nothing.</summary>
    public class PurchaseQuote : Purchase, IPurchaseQuote
    {
    }
}
