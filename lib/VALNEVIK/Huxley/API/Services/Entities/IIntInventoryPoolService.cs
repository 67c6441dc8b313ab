using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The service of the stock pools items are kept in at each location.</summary>
    public interface IIntInventoryPoolService : IServiceBase
    {
        /// <summary>Where the stock of the pool is kept: an item's stock is pooled by the location it is kept at, the pool named by that location.</summary>
        int GetLocationIdByInventoryPoolId(int inventoryPoolId);
        /// <summary>The units of the item on hand at the location, from its posted movements (those of no location are at the primary one).</summary>
        decimal GetQuantityOnHandByItemAndLocation(int itemId, int locationId);
    }
}
