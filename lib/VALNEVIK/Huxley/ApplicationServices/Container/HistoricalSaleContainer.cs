/*
 * Mutable holder for a historical sale event, its card lookup, a financial editability flag and
 * the next event id; every property starts null or false until a caller assigns it.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class HistoricalSaleContainer : IHistoricalSaleContainer
    {
        public ISaleEvent HistoricalSale { get; set; }
        public ICardLookup Card { get; set; }
        public bool isFinanciallyEditable { get; set; }
        public string NextEventId { get; set; }
    }
}
