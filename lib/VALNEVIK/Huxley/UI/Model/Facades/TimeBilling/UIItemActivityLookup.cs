/*
 * Read-only wrapper that lets views bind to an activity lookup row. Each property reads straight
 * through to the wrapped IItemActivityLookup, so nothing is cached and a value changes only when
 * that object does.
 */
using VALNEVIK.Huxley.API.Enum.Common;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIItemActivityLookup : UIObject<IItemActivityLookup>
    {
        public UIItemActivityLookup()
        {
        }

        public UIItemActivityLookup(IItemActivityLookup lookup) : base(lookup)
        {
        }

        public bool IsActive => BusinessObject.IsActive;

        public int Id => BusinessObject.Id;

        public TimeBillingSaleType TimeBillingType => BusinessObject.TimeBillingType;
    }
}
