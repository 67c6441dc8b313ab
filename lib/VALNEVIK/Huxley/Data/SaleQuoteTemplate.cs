using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class SaleQuoteTemplate : EventTemplate, ISaleQuoteTemplate
    {
    }
}
