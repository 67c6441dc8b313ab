using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The sold items' prices, read for the list and saved back as changed.</summary>
    public interface ISetItemPricesListContainer : IObjectContainer
    {
        List<ISetItemPriceSummary> ItemPriceList { get; set; }
    }
}
