using System.Collections.Generic;
using System;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationInventoryService : IServiceBase
    {
        bool HasSaleTransactionsByItem(int itemId);
        bool HasPurchaseTransactionsByItem(int itemId);
        bool HasInventoryTransactionsByItem(int itemId);
        IEnumerable<IItemCopyFromSummary> GetItemToCopyFromList(int itemId);
        /// <summary>The given accounts that are no longer stored detail accounts.</summary>
        IList<int> CheckNewAccount(IList<int?> accountIds);
        /// <summary>The given items that are no longer stored inventoried items.</summary>
        IList<int> CheckNewItem(IList<int> itemIds);
        /// <summary>Each active inventoried item's stock on hand, in all and at each location.</summary>
        IEnumerable<IMoveItemSummary> GetMoveItemList();
        decimal GetItemBeginningBalance(int itemId, DateTime dateFrom);
        /// <summary>The given items that can be built, or all such items when none are given; none to build yet, at the primary location.</summary>
        IEnumerable<IAutoBuildItemSummary> GetAutoBuildItemSummary(IList<int> itemIds);
        /// <summary>Active inventoried items with less on hand than their alert level, to be bought or built.</summary>
        IEnumerable<IStockAlertList> GetStockAlertList();
    }
}
