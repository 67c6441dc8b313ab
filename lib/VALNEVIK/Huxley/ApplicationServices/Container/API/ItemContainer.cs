/*
 * Carries an item being edited with flags for changed buy and sell states, its registers, an image
 * and a remove-image flag. It adds custom field, list and price level data, stock quantities,
 * current value and per-location summaries.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class ItemContainer : IItemContainer
    {
        public IItem Item { get; set; }
        public bool IsPurchasedStateChanged { get; set; }
        public bool IsSoldStateChanged { get; set; }
        public List<IItemRegister> ItemRegisters { get; set; }
        public IItemImage ItemImage { get; set; }
        public bool RemoveItemImage { get; set; }
        public IEnumerable<string> CustomFields { get; set; }
        public IEnumerable<ICustomList> CustomLists { get; set; }
        public IEnumerable<ICustomListValue> CustomListValues { get; set; }
        public IEnumerable<IPriceLevel> PriceLevels { get; set; }
        /// <summary>
        /// The quantities are double while CurrentValue is decimal, so arithmetic that mixes them
        /// needs an explicit conversion in C#.
        /// </summary>
        public double OnHandQuantity { get; set; }
        public double OnOrderQuantity { get; set; }
        public double OnCommittedQuantity { get; set; }
        public decimal CurrentValue { get; set; }
        public IEnumerable<IItemLocationSummary> ItemLocationSummary { get; set; }
    }
}
