/*
 * A list of referral source wrappers over the entity type; the item constructor hands the entities
 * to the base list unchanged.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIReferralSourceList : UIEntityList<UIReferralSource, IReferralSource>
    {
        public UIReferralSourceList()
        {
        }

        public UIReferralSourceList(IEnumerable<IReferralSource> items) : base(items)
        {
        }
    }
}
