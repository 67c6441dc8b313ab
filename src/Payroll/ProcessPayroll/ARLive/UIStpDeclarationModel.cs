/*
 * Wraps StpBrowserFormArgs in the UIObject base, with one constructor passing a business object
 * through and one passing none.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class UIStpDeclarationModel : UIObject<StpBrowserFormArgs>
    {
        public UIStpDeclarationModel()
        {
        }

        public UIStpDeclarationModel(StpBrowserFormArgs businessObject)
            : base(businessObject)
        {
        }
    }
}
