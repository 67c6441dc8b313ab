using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An inventory adjustment with the stock figures of its items, saved in one process.</summary>
    public interface IAdjustInventoryContainer : IObjectContainer
    {
        IInventoryAdjustmentEvent InventoryAdjustmentEvent { get; set; }
        string NextEventId { get; }
        bool IsFinancialEditable { get; }
        bool IsBusinessEventReconciled { get; }
        ICategory Category { get; }
        /// <summary>Lines kept from an earlier adjustment, used up in order when a count fills the new one.</summary>
        IList<IInventoryAdjustmentEventLine> InventoryAdjustmentEventLineList { get; }
        /// <summary>Each inventoried item's quantity on hand, by item id.</summary>
        Dictionary<int, double> OnHandQuantityDictionary { get; }
        /// <summary>Each inventoried item's average cost (value on hand over quantity on hand), by item id.</summary>
        Dictionary<int, decimal> CurrentValueDictionary { get; }
    }
}
