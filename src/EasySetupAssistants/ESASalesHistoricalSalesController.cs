/*
 * Lists customer invoices for a historical sales step, reading them together with the customer
 * total and linked account balance from one context call and ordering them with a nested comparer.
 * The two balances are cached in fields that back read-only properties, so they reflect the most
 * recent successful load. Deletion goes through a lazily created sale service and asks for
 * confirmation when the first attempt returns warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Common;
using VALNEVIK.Huxley.UI.Model.Context.Base;


namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    public class ESASalesHistoricalSalesController : CustomerBalancesController
    {
        #region Fields
        private IIntSaleEventService _saleService;
        /// <summary>
        /// Written only by GetDataObjectList; zero until the first load that returns a container.
        /// </summary>
        private decimal _linkedAccountBalance;
        private decimal _totalAmount;

        #endregion Fields

        #region Properties

        private IIntSaleEventService SaleService
        {
			get { return _saleService ?? (_saleService = Context.CreateService<IIntSaleEventService>(false)); }
        }

        #endregion Properties

        protected override IEnumerable<ISaleRegisterSummary> GetDataObjectList()
        {
            // A null container gives a null list and leaves both cached balances as they were.
            var container = Context.GetBalancesCustomerAllInvoices();

            if (container == null)
                return null;

            _totalAmount = container.CustomerTotalBalance;
            _linkedAccountBalance = container.LinkedAccountBalance;

            // OrderBy is a stable sort, so rows the comparer treats as equal keep their order from
            // the container.
            return container.AllInvoices.OrderBy(x => x, new ESAHistoricalSaleComparer());
        }

        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            var historicalSaleToDelete = objectToDelete as UISaleRegister;
            if (historicalSaleToDelete != null)
            {
                try
                {
                    if (!SaleService.DeleteItem(historicalSaleToDelete.Id, out IEnumerable<IValidationResult> validationResults))
                    {
                        // Call onDelete event that will raise the delete dialog and fill
                        // in the event args with whether to proceed or not
                        var eventArgs = new WarningsConfirmationEventArgs(validationResults);
                        OnDeleteWarningsRaised(eventArgs);

                        // If the deletion should proceed then call this deletion event again
                        // but this time with the override flag.
                        if (eventArgs.Proceed)
                            SaleService.DeleteItem(historicalSaleToDelete.Id);
                        // otherwise cancel the deletion
                        else
                            throw new HuxleyUIException(UIExceptionCode.Service_DeleteOperation_Cancelled);
                    }
                }
                catch (System.Exception ex)
                {
                    var hve = ex as HuxleyValidationException;
                    if (hve != null)
                    {
                        bool fromSave;
                        throw new HuxleyUIValidationException(ProcessValidationException(hve, out fromSave));
                    }
                    throw;
                }
            }
        }

        public override decimal LinkedAccountBalance { get { return _linkedAccountBalance; } }
        public int AccountReceivableId { get; set; }
        public decimal TotalAmount { get { return _totalAmount; } }

        #region Comparer
        /// <summary>
        /// Groups rows by customer name. Within a customer, nonzero balances come before zero ones,
        /// rows whose balances share a sign (or are both zero) go by date ascending, and otherwise
        /// the larger balance comes first. For example, with one customer, balances 10 and -5
        /// compare as -1 times Compare(10, -5), which is -1, so the positive row sorts first.
        /// </summary>
        private class ESAHistoricalSaleComparer : IComparer<ISaleRegisterSummary>
        {
            public int Compare(ISaleRegisterSummary objA, ISaleRegisterSummary objB)
            {
                // Equality uses ordinal ==, while different names are ordered by the
                // culture-sensitive string.Compare.
                if (objA.CustomerName == objB.CustomerName)
                {
                    if ((objB.BalanceDue == 0) && (objA.BalanceDue != 0))
                    {
                        return -1;
                    }
                    if ((objA.BalanceDue == 0) && (objB.BalanceDue != 0))
                    {
                        return 1;
                    }
                    if (((objB.BalanceDue == 0) && (objA.BalanceDue == 0)) || (objB.BalanceDue > 0 && objA.BalanceDue > 0) || (objB.BalanceDue < 0 && objA.BalanceDue < 0))
                    {
                        return DateTime.Compare(objA.DateOccurred, objB.DateOccurred);
                    }
                    return -1 * decimal.Compare(objA.BalanceDue, objB.BalanceDue);
                }
                return string.Compare(objA.CustomerName, objB.CustomerName);
            }
        }
        #endregion
    }
}
