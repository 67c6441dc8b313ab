/*
 * Wraps one referral source entity, which stays null until assigned.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ReferralSourceContainer : IReferralSourceContainer
    {
        public IReferralSource ReferralSource { get; set; }
    }
}
