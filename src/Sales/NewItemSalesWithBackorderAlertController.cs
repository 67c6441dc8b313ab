/*
 * Declares a controller with no members of its own, so all behaviour comes from BaseController.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class NewItemSalesWithBackorderAlertController : BaseController
    {
    }
}
