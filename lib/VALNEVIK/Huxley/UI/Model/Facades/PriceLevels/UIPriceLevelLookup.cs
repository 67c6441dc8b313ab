/*
 * Read-only lookup entry for a price level. Its name and index are passed straight through from
 * the wrapped lookup object.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.PriceLevels
{
    public class UIPriceLevelLookup : UIObject<IPriceLevelLookup>
    {
        public UIPriceLevelLookup()
        {
        }

        public UIPriceLevelLookup(IPriceLevelLookup lookup) : base(lookup)
        {
        }

        public string Name => BusinessObject.Name;

        public int Index => BusinessObject.Index;
    }
}
