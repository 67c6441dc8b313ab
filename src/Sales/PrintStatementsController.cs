/*
 * Declares a statements-printing controller with no members of its own beyond BaseController.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class PrintStatementsController : BaseController
    {
    }
}
