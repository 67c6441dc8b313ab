/*
 * Declares the callback that receives the pay-bill-online data once a pay-now check ends.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public delegate void HandlePayNowCheckComplete(IPayBillOnlineData payBillOnlineData);
}
