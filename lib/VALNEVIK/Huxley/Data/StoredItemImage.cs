/*
 * Image bytes stored for one item, with a record Id of its own.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class StoredItemImage : IItemImage
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public byte[] ItemImage { get; set; }
    }
}
