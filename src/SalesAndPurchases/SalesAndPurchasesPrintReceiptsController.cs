/*
 * Adds nothing to BaseController, so the print receipts screen gets only the base behaviour.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class SalesAndPurchasesPrintReceiptsController : BaseController
    {
    }
}
