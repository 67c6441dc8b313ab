/*
 * Common base class for the payroll category summary controllers in this folder. It adds nothing
 * to BaseController.
 */
using VALNEVIK.Huxley.API.Entities.Feature;
using VALNEVIK.Huxley.API.Services.Feature;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Controllers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class PayrollCategoryBaseController : BaseController
    {
    }
}
