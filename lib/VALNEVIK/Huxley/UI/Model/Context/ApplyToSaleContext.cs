/*
 * Saves a customer credit's application to sales, driven by events. On save it asks the screen to
 * fill a new container, stops on errors, and lets the screen decide on warnings. It then writes
 * the finance charge sale, the settlement and each discount with its own settlement, and reports
 * success. Nothing is loaded into this context: all data comes from the SetContainerContents
 * handler during the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of applying a customer's credit to their sales: saves the settlement the
    /// screen puts in the container, with the finance charge sale it pays and each discount
    /// given (saved, then applied by its own settlement).
    /// </summary>
    public class ApplyToSaleContext : UIContext, IUIContainerProcessContext, IDisposable
    {
        public ApplyToSaleContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public void ResetContainer()
        {
        }

        public SaveResult ProcessContainerObject()
        {
            // A fresh container is made for each save, so nothing from an earlier save carries
            // over.
            var container = new ApplyToSaleContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Errors abort the save with an exception that carries only the error results; no
            // record has been written yet.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so when no handler is attached, warnings alone never stop
                // the save.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var settlement = container.SettleSaleReturnEvent;
            if (settlement == null)
            {
                // A container the screen left without a settlement counts as an unsuccessful save.
                return new SaveResult { SaveSuccess = false };
            }
            var settlements = CreateService<IIntSettleSaleReturnEventService>();
            var sales = CreateService<IIntSaleEventService>();
            // The finance charge sale is inserted first, so the settlement lines still at sale
            // event id 0 can be pointed at it.
            if (container.FinanceCharge != null)
            {
                var charge = sales.InsertItem(container.FinanceCharge);
                foreach (var line in settlement.Lines.OfType<ISettleSaleReturnToSaleEventLine>().Where(l => l.SaleEventId == 0))
                {
                    line.SaleEventId = charge.Id;
                }
            }
            settlement = settlement.IsNew ? settlements.InsertItem(settlement) : settlements.UpdateItem(settlement);
            // A null dictionary counts as empty. Each discount sale is inserted first, and its id
            // is given to its settlement before that settlement is inserted.
            foreach (var discount in container.Discounts ?? new Dictionary<ISaleEvent, ISettleSaleReturnEvent>())
            {
                discount.Value.SaleEventId = sales.InsertItem(discount.Key).Id;
                settlements.InsertItem(discount.Value);
            }
            // Success is announced only after every record has been written.
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = settlement };
        }

        /// <summary>Lets go of the screen that filled and answered this session.</summary>
        public void Dispose()
        {
            // Once these are cleared, a later ProcessContainerObject raises nothing to the screen.
            SetContainerContents = null;
            ProcessContainerSuccess = null;
            ProcessValidationMessages = null;
        }
    }
}
