/*
 * A named price level that serves as both entity and lookup entry. IsNew is true while Id is 0,
 * and Index is kept apart from Id.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PriceLevel : IPriceLevel, IPriceLevelLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public int Index { get; set; }
    }
}
