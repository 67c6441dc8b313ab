/*
 * Loads recurring schedules filtered to one family of transactions. On initialization the
 * controller reads a template type from the first element of its entity-info parameters. When data
 * is loaded, that type picks which presentation-service query runs, and the result is sorted by
 * name. If GetDataObjectList runs while the type is still null, the unfiltered list of all
 * recurring transactions is returned.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.Utilities.ExpressiveExpressionBuilder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public class RecurringTransactionScheduleListController : BaseControllerBusinessObject<IPresentationService, IScheduleList, UIRecurringTransactionScheduleList>
    {
        /// <summary>
        /// Template type passed in by the caller; it is null until OnAfterInitializedController
        /// sets it.
        /// </summary>
        Type ParameterEntityToTemplate;

        protected override void OnAfterInitializedController()
        {
            try
            {
                // Expects Parameters to be an object array whose first element is a Type, for
                // example new object[] { typeof(IPurchaseOrderTemplate) }, which later selects the
                // recurring purchases query.
                ParameterEntityToTemplate = (Type)((object[])EntInfo.Parameters)[0];
            }
            catch
            {
                // A null or non-array Parameters, an empty array, or a first element that is not a
                // Type all end here as this one generic exception.
                throw new Exception("EntInfo.Parameters not being provided as expected.");
            }
        }

        public RecurringTransactionScheduleListController() { LoadDataOnBackgroundWorker = true; }

        protected override IEnumerable<IScheduleList> GetDataObjectList()
        {
            IEnumerable<IScheduleList> list;

            // The sale event, order and quote templates share one query, and so do the three
            // purchase template types; the cash payment, cash receipt, general accounting and
            // transfer types each have their own.
            if (
                ParameterEntityToTemplate == typeof (ISaleEventTemplate)
                || ParameterEntityToTemplate == typeof (ISaleOrderTemplate)
                || ParameterEntityToTemplate == typeof (ISaleQuoteTemplate)
                )
            {
                list = ObjectService.GetRecurringSales();
            }
            else if (
                 ParameterEntityToTemplate == typeof(IPurchaseEventTemplate)
                || ParameterEntityToTemplate == typeof(IPurchaseOrderTemplate)
                || ParameterEntityToTemplate == typeof(IPurchaseQuoteTemplate)
                )
            {
                list = ObjectService.GetRecurringPurchases();
            }
            else if (
                ParameterEntityToTemplate == typeof(ICashPaymentEventTemplate)
                )
            {
                list = ObjectService.GetRecurringCashPayments();
            }
            else if (
               ParameterEntityToTemplate == typeof(ICashReceiptEventTemplate)
               )
            {
                list = ObjectService.GetRecurringCashReceipts();
            }
            else if (
               ParameterEntityToTemplate == typeof(IGeneralAccountingEventTemplate)
               )
            {
                list = ObjectService.GetRecurringGeneralAccounting();
            }
            else if (
               ParameterEntityToTemplate == typeof(ITransferMoneyEventTemplate)
               )
            {
                list = ObjectService.GetRecurringTransferMoney();
            }
            else
            {
                // Any other type, including null, gets every recurring transaction.
                list = ObjectService.GetRecurringTransactions();
            }

            // Sorts by Name with the default string comparer, which places null names first.
            return list.OrderBy(r => r.Name);
        }
    }
}
