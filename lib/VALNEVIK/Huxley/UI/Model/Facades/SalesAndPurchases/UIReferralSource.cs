/*
 * Wraps a referral source entity so its description can be edited in place. Each set writes into
 * the wrapped entity and then raises a change notification.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIReferralSource : UIEntity<IReferralSource>
    {
        public UIReferralSource()
        {
        }

        public UIReferralSource(IReferralSource referralSource) : base(referralSource)
        {
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
