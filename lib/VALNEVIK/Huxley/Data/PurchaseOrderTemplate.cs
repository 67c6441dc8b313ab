/*
 * A purchase order template whose CardId comes from Event and is null unless Event is a Purchase.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseOrderTemplate : EventTemplate, IPurchaseOrderTemplate
    {
        [Newtonsoft.Json.JsonIgnore]
        public int? CardId => (Event as Purchase)?.CardId;
    }
}
