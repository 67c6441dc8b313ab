using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseQuoteTemplate : EventTemplate, IPurchaseQuoteTemplate
    {
    }
}
