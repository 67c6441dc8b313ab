/*
 * A purchase quote template whose CardId comes from Event and is null unless Event is a Purchase.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseQuoteTemplate : EventTemplate, IPurchaseQuoteTemplate
    {
        [Newtonsoft.Json.JsonIgnore]
        public int? CardId => (Event as Purchase)?.CardId;
    }
}
