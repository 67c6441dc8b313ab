/*
 * A purchase template whose CardId comes from Event and is null unless Event is a Purchase.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseEventTemplate : EventTemplate, IPurchaseEventTemplate
    {
        [Newtonsoft.Json.JsonIgnore]
        public int? CardId => (Event as Purchase)?.CardId;
    }
}
