/*
 * One line of an inventory move: an item, a location and a unit count.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InventoryMoveLine : IInventoryMoveEventLine
    {
        public int ItemId { get; set; }
        public int LocationId { get; set; }
        public decimal UnitCount { get; set; }
    }
}
