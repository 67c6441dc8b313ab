/*
 * A read-only wrapper over a referral source lookup entry, exposing just its description, which is
 * read from the wrapped entry on every access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIReferralSourceLookup : UIObject<IReferralSourceLookup>
    {
        public UIReferralSourceLookup()
        {
        }

        public UIReferralSourceLookup(IReferralSourceLookup lookup) : base(lookup)
        {
        }

        public string Description => BusinessObject.Description;
    }
}
