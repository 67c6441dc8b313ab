using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An item with its picture, history and stock figures, and what its screen needs to show it.</summary>
    public interface IItemContainer : IObjectContainer
    {
        IItem Item { get; set; }
        bool IsPurchasedStateChanged { get; set; }
        bool IsSoldStateChanged { get; set; }
        List<IItemRegister> ItemRegisters { get; set; }
        IItemImage ItemImage { get; set; }
        bool RemoveItemImage { get; set; }
        IEnumerable<string> CustomFields { get; }
        IEnumerable<ICustomList> CustomLists { get; }
        IEnumerable<ICustomListValue> CustomListValues { get; }
        IEnumerable<IPriceLevel> PriceLevels { get; }
        double OnHandQuantity { get; }
        double OnOrderQuantity { get; }
        double OnCommittedQuantity { get; }
        decimal CurrentValue { get; }
        /// <summary>The item's stock on hand at each location.</summary>
        IEnumerable<IItemLocationSummary> ItemLocationSummary { get; }
    }
}
