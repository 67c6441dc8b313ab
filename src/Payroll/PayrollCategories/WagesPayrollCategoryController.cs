/*
 * Drives the wages payroll category summary list. The controller creates its view controller on
 * initialisation and answers two questions for the screen: whether the STP phase 2 registration
 * applies, and whether a feature is enabled.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class WagesPayrollCategoryController : PayrollCategoryBaseController
    {
        private readonly StpCategoryUiHelper _stpCategoryUiHelper;

        public WagesPayrollCategoryController()
        {
            _stpCategoryUiHelper = new StpCategoryUiHelper();
        }

        protected override void OnAfterInitializedController()
        {
            // The view controller is created once the controller is initialised.
            _presentationController = new WagesPayrollCategoryControllerView(this);
        }

        public new WagesPayrollCategoryControllerView ViewController
        {
            get
            {
                // This cast holds because OnAfterInitializedController always stores a
                // WagesPayrollCategoryControllerView.
                return (WagesPayrollCategoryControllerView)base.ViewController;
            }
        }

        public bool IsRegisterForStpPhase2 => _stpCategoryUiHelper.IsRegisteredForStpPhase2(Context);

        /// <summary>
        /// The feature check passes false as its second argument.
        /// </summary>
        public bool IsArlPayrollFinalPayLSLEnabled => Context.FeatureIsEnabled(Features.ARLPayrollFinalPayLSL, false);
    }
}
