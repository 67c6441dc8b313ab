/*
 * Quantity of one item in one inventory pool, held as a double rather than a decimal.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InventoryTransaction : IInventoryTransaction
    {
        public int ItemId { get; set; }
        public int InventoryPoolId { get; set; }
        public double Quantity { get; set; }
    }
}
