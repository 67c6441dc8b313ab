/*
 * Holds the item summaries one items-list query produced, fixed at construction.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class ItemListContainer
    {
        public ItemListContainer(IEnumerable<IItemSummary> itemList)
        {
            ItemList = itemList;
        }

        public IEnumerable<IItemSummary> ItemList { get; }
    }
}
