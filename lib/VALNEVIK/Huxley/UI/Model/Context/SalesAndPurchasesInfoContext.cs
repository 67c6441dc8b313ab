/*
 * Reads the four sales and purchases lists into a new container on each call, each sorted by
 * description and passed through Database.Copy. Nothing is kept between calls, so every call reads
 * the tables again.
 */
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The context of the payment method, shipping method, referral source and comment lists.</summary>
    public class SalesAndPurchasesInfoContext : UIContext
    {
        public SalesAndPurchasesInfoContext(IUIContext context) : base(context)
        {
        }

        public ISalesAndPurchasesInfoContainer GetContainerObject()
        {
            return new SalesAndPurchasesInfoContainer
            {
                PaymentMethods = Database.Table<Data.PaymentMethod>().OrderBy(r => r.Description).Select(Database.Copy).ToList(),
                ShippingMethods = Database.Table<Data.ShippingMethod>().OrderBy(r => r.Description).Select(Database.Copy).ToList(),
                ReferralSources = Database.Table<Data.ReferralSource>().OrderBy(r => r.Description).Select(Database.Copy).ToList(),
                Comments = Database.Table<Data.Comment>().OrderBy(r => r.Description).Select(Database.Copy).ToList()
            };
        }
    }
}
