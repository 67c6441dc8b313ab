/*
 * Lists aged payables by supplier through the business insights presentation service. The
 * constructor moves data loading onto a background worker, and all other behaviour is inherited.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsAgedPayableBySupplierController :
        BaseControllerObjects<IPresentationBusinessInsightsService, Presentation.API.PresentationEntities.IBusinessInsightsAgedPayableBySupplierSummary, UIBusinessInsightsAgedPayableBySupplierSummary>
    {
        public BusinessInsightsAgedPayableBySupplierController()
        {
            LoadDataOnBackgroundWorker = true;
        }
    }
}
