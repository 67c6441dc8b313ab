/*
 * Collects four read-only summary sequences: payment methods, shipping methods, referral sources
 * and comments, each exposed only for reading.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface ISalesAndPurchasesInfoContainer : IObjectContainer
    {
        IEnumerable<IPaymentMethodSummary> PaymentMethods { get; }
        IEnumerable<IShippingMethodSummary> ShippingMethods { get; }
        IEnumerable<IReferralSourceSummary> ReferralSources { get; }
        IEnumerable<ICommentSummary> Comments { get; }
    }
}
