/*
 * Lists employment classification summaries. They are read from the container object held by the
 * list context, not queried through a service, and the base class loads them on a background
 * worker. Deletion goes through an employment classification service created from the context.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class EmploymentClassificationListController : BaseControllerBusinessObject<IPresentationPayrollService, IEmploymentClassificationSummary, UIEmploymentClassificationSummary>
    {
        public EmploymentClassificationListController()
        {
            // The flag is set in the constructor so that it is already in place when the base
            // class first loads data.
            LoadDataOnBackgroundWorker = true;
        }

        /// <summary>
        /// Hides the base Context with the list-specific type. The as cast gives null for any other
        /// context type, and every member below reads through it.
        /// </summary>
        private new EmploymentClassificationListContext Context
        {
            get { return base.Context as EmploymentClassificationListContext; }
        }

        protected override IEnumerable<IEmploymentClassificationSummary> GetDataObjectList()
        {
            // The summaries come from whatever the container already holds, so this list is only
            // as current as that container.
            var container = Context.GetContainerObject();
            return container.EmploymentClassifications;
        }

        protected override IDeletingService GetDeletingService()
        {
            return EmploymentClassificationService;
        }

        private IEmploymentClassificationService EmploymentClassificationService
        {
            // Created afresh on each access, with no field caching it.
            get { return Context.CreateService<IEmploymentClassificationService>(false); }
        }
    }
}
