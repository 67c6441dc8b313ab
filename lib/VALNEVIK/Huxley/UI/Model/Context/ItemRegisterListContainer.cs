using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The register's rows, and the quantity on hand and value at the end of its range.</summary>
    public class ItemRegisterListContainer
    {
        public ItemRegisterListContainer(IEnumerable<IItemRegisterSummary> itemRegisterList, decimal lastCurrentValue, double lastOnHandQuantity)
        {
            ItemRegisterList = itemRegisterList;
            LastCurrentValue = lastCurrentValue;
            LastOnHandQuantity = lastOnHandQuantity;
        }

        public IEnumerable<IItemRegisterSummary> ItemRegisterList { get; }

        public decimal LastCurrentValue { get; }

        public double LastOnHandQuantity { get; }
    }
}
