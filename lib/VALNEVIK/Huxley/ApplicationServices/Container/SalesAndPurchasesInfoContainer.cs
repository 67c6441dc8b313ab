/*
 * Carries four summary lists together as one ISalesAndPurchasesInfoContainer: payment methods,
 * shipping methods, referral sources and comments. Each stays null until something assigns it, as
 * no property has an initializer.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SalesAndPurchasesInfoContainer : ISalesAndPurchasesInfoContainer
    {
        public IEnumerable<IPaymentMethodSummary> PaymentMethods { get; set; }
        public IEnumerable<IShippingMethodSummary> ShippingMethods { get; set; }
        public IEnumerable<IReferralSourceSummary> ReferralSources { get; set; }
        public IEnumerable<ICommentSummary> Comments { get; set; }
    }
}
