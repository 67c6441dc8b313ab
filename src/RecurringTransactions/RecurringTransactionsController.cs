/*
 * Shows all recurring schedules and deletes them. The list is taken from the
 * RecurringTransactionsContext container object. Deletion goes to a recurring transactions list
 * service created from the same context, while a lookup by id goes instead through the
 * presentation service's full list.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.ConstantPresentationEntities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Model.ReportPresenters.Filters;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Utilities.StateManagement;
using VALNEVIK.Huxley.Utilities.ExpressiveExpressionBuilder;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{

    public class RecurringTransactionsController : BaseControllerBusinessObject<IPresentationService, IScheduleList, UIRecurringTransactions>
    {
        IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;

        public RecurringTransactionsController() { LoadDataOnBackgroundWorker = true; }

        /// <summary>
        /// Casts the base context, so a context of any other type throws InvalidCastException on
        /// first use.
        /// </summary>
        RecurringTransactionsContext Context { get { return (RecurringTransactionsContext)base.Context; } }

        /// <summary>
        /// The helper is created from the current context on first read and reused after that.
        /// </summary>
        public IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper => _rbaSurchargeRemovalHelper ?? (_rbaSurchargeRemovalHelper = new RbaSurchargeRemovalHelper(Context));

        protected override IEnumerable<IScheduleList> GetDataObjectList()
        {

            // No sorting or filtering is applied; the container's list is returned as it is.
            var schedules = Context.GetContainerObject().ScheduleList;

            return schedules;
        }

        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            var toDelete = objectToDelete as UIRecurringTransactionScheduleList;
            // The as cast gives null for any other UI type, so a wrong object is rejected before
            // any service is created.
            if (toDelete == null)
                throw new ArgumentException("objectToDelete is of Unknown type.");

            var service = Context.CreateService<VALNEVIK.Huxley.ApplicationServices.Lists.IRecurringTransactionsListService>(false);

            // The schedule to delete is identified by its id together with its type and template
            // type.
            service.DeleteByScheduleId(toDelete.Id, toDelete.Type, toDelete.TemplateType);
        }

        // ReSharper disable once UnusedMember.Global
        public IScheduleList GetRecurringTransactionById(int id)
        {
            // Returns null when no schedule has the id, and the first match when several do.
            return ObjectService.GetRecurringTransactions().Where(l => l.Id == id).FirstOrDefault();
        }



    }
}
