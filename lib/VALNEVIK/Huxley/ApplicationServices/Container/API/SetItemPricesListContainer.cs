/*
 * Holds a settable list of item price summaries that stays null until assigned.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class SetItemPricesListContainer : ISetItemPricesListContainer
    {
        public List<ISetItemPriceSummary> ItemPriceList { get; set; }
    }
}
