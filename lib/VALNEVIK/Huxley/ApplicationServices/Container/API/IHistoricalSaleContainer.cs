/*
 * Holds a historical sale with a card lookup, an editing flag and the next event id.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IHistoricalSaleContainer : IObjectContainer
    {
        ISaleEvent HistoricalSale { get; set; }
        ICardLookup Card { get; }
        /// <summary>
        /// Lower-case name, unlike IsFinanciallyEditable in IHistoricalPurchaseContainer.
        /// </summary>
        bool isFinanciallyEditable { get; }
        string NextEventId { get; }
    }
}
