/*
 * Holds the card summaries for a card list; null until set.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class CardListContainer : ICardListContainer
    {
        public IEnumerable<ICardSummary> Cards { get; set; }
    }
}
