/*
 * Holds one inventory adjustment event with its lines, category, next event id and editing flags,
 * plus per-key lookups of quantity on hand and current value.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class AdjustInventoryContainer : IAdjustInventoryContainer
    {
        public IInventoryAdjustmentEvent InventoryAdjustmentEvent { get; set; }
        public string NextEventId { get; set; }
        /// <summary>
        /// Defaults to true, so financial fields are editable unless a caller turns this off.
        /// </summary>
        public bool IsFinancialEditable { get; set; } = true;
        public bool IsBusinessEventReconciled { get; set; }
        public ICategory Category { get; set; }
        /// <summary>
        /// The line list and both dictionaries start empty, never null.
        /// </summary>
        public IList<IInventoryAdjustmentEventLine> InventoryAdjustmentEventLineList { get; set; } = new List<IInventoryAdjustmentEventLine>();
        /// <summary>
        /// Quantities are doubles, while the values below are decimals.
        /// </summary>
        public Dictionary<int, double> OnHandQuantityDictionary { get; set; } = new Dictionary<int, double>();
        public Dictionary<int, decimal> CurrentValueDictionary { get; set; } = new Dictionary<int, decimal>();
    }
}
