/*
 * Image bytes stored for one card, with a record Id of its own.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class StoredCardImage : ICardImage
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public byte[] Image { get; set; }
    }
}
