/*
 * Declares a controller with no behaviour beyond what BaseController provides.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class ReviewPaySlipsController : BaseController
    {
        public ReviewPaySlipsController()
        {
        }
    }
}
