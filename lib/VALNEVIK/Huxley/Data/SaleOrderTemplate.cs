/*
 * An order template whose CardId comes from Event, null unless Event is an ISaleBase.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class SaleOrderTemplate : EventTemplate, ISaleOrderTemplate
    {
        [JsonIgnore]
        public int? CardId => (Event as ISaleBase)?.CardId;
    }
}
