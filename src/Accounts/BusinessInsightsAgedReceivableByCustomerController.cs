/*
 * Declares a controller for aged receivables by customer. Its only addition to the base class is
 * loading data on a background worker.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsAgedReceivableByCustomerController :
        BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsAgedReceivableByCustomerSummary,
            UIBusinessInsightsAgedReceivableByCustomerSummary>
    {
        #region Construction

        public BusinessInsightsAgedReceivableByCustomerController():base()
        {
            // Set in the constructor so that the first load already runs on a background worker.
            LoadDataOnBackgroundWorker = true;            
        }

        #endregion
    }
}
