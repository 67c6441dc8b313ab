/*
 * One location's row when moving an item: the quantity stored in the database, with a nullable
 * quantity beside it that may still be empty.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class MoveItemLocation : IMoveItemLocation
    {
        public string LocationId { get; set; }
        public int LocationRecordId { get; set; }
        public string LocationName { get; set; }
        public decimal LocationQuantityInDB { get; set; }
        public decimal? LocationQuantity { get; set; }
    }
}
