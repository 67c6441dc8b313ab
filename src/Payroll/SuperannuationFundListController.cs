/*
 * Lists superannuation fund summaries. They are read from the container object already held by the
 * list context, not fetched by a separate query, and the base class loads them on a background
 * worker. Deleting a fund goes through a superannuation fund service created from the context on
 * each access.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.NotificationService;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class SuperannuationFundListController : BaseControllerBusinessObject<IPresentationPayrollService, ISuperannuationFundSummary, UISuperannuationFundSummary>
    {
        public SuperannuationFundListController()
        {
            // The flag is set in the constructor so that it is in place before the base class
            // loads any data.
            LoadDataOnBackgroundWorker = true;
        }

        /// <summary>
        /// Hides the base Context with the list-specific type. The as cast gives null for any other
        /// context type, and the members below read through it.
        /// </summary>
        private new SuperannuationFundListContext Context
        {
            get { return base.Context as SuperannuationFundListContext; }
        }

        protected override IEnumerable<ISuperannuationFundSummary> GetDataObjectList()
        {
            var container = Context.GetContainerObject();
            return container.SuperannuationFunds;
        }

        protected override IDeletingService GetDeletingService()
        {
            return SuperannuationFundService;
        }

        private ISuperannuationFundService SuperannuationFundService
        {
            // A new service instance is requested on every read, because none is cached here.
            get { return Context.CreateService<ISuperannuationFundService>(false); }
        }
    }
}
