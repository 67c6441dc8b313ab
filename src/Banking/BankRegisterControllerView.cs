/*
 * Loads a bank register summary for the parent controller's filter, then marks which rows have
 * attachments in a second background pass. DoWork reads the account id and date range from the
 * parent's BankRegisterFilter and asks the presentation service for the summary. WorkCompleted
 * applies the search-by-name preference to each row and starts a BackgroundWorker. That worker
 * asks the parent for attachment counts page by page and sets HasAttachment on each row. Its
 * completion handler then calls the parent's updateView delegate, if one is set.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.MVP.Bridges;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.ComponentModel;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.General;


namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class BankRegisterControllerView : SimplePresentationController<IPresentationService, UIBankRegisterSummary, IBankRegisterSummary>
    {
        private BankRegisterController _parentController;
        /// <summary>
        /// Passes the parent's context and four event types to the base. The parent is kept because
        /// every later step reads its filter, its attachment lookup or its update callback.
        /// </summary>
        internal BankRegisterControllerView(BankRegisterController parent)
            : base(parent.Context, typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(ISaleEvent), typeof(IPurchaseEvent))
        {
            _parentController = parent;
        }


        protected override void DoWork(DoWorkEventArgs e)
        {
            // A missing AccountId is sent as 0, and ToDate is passed through GetEndOfDay before
            // the call.
            e.Result = ObjectService.GetBankRegisterSummary(_parentController.BankRegisterFilter.AccountId.GetValueOrDefault(0), _parentController.BankRegisterFilter.FromDate,
                _parentController.BankRegisterFilter.ToDate.GetEndOfDay());
        }

        protected override void WorkCompleted(RunWorkerCompletedEventArgs e)
        {
            base.WorkCompleted(e);

            //Refresh the accounts to reflect changes to the user preference "Search Accounts By: Name/Number" set in the Preferences form.
            var searchByName = UserPreferences.SearchAccountsByName;
            foreach (var item in DataView.OfType<UIBankRegisterSummary>())
            {
                item.UseNameInsteadOfNumber = searchByName;
            }

            // Started only after base.WorkCompleted and the preference loop have run, so it works
            // over the same DataView rows they touched.
            var backgroundW = new BackgroundWorker();
            // what to do in the background thread    
            backgroundW.DoWork += worker_DoWork;

            //after the DoWork method finishes
            backgroundW.RunWorkerCompleted += worker_RunWorkerCompleted;

            backgroundW.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Lookups are made only for online files; otherwise HasAttachment is left as it is.
            if (!Context.IsOnlineFile)
            {
                return;
            }
            // Keys are the business objects' Uid values as strings, the same form used to read the
            // results back.
            var eventIds = DataView.OfType<UIBankRegisterSummary>().Select(a => a.BusinessObject.Uid.ToString()).ToList();

            if (eventIds.IsEmpty())
            {
                return;
            }

            var hasAttachment = new Dictionary<string, int>();
            // Ids are sent in pages. With a page size of 50 and 120 rows, index takes 0, 50 and
            // 100, giving batches of 50, 50 and 20.
            for (var index = 0; index < eventIds.Count; index += AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall)
            {
                var eventIdsBatch = eventIds.Skip(index).Take(AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall).ToList();
                var eventIdsBatchWithAttachment = _parentController.GetAttachmentCounts(eventIdsBatch);
                // Each page's counts are merged into one dictionary keyed by event id.
                hasAttachment = hasAttachment.Union(eventIdsBatchWithAttachment).ToDictionary(pair => pair.Key, pair => pair.Value);
            }

            foreach (var item in DataView.OfType<UIBankRegisterSummary>())
            {
                // A row is flagged when its count is above zero.
                item.HasAttachment = hasAttachment[item.BusinessObject.Uid.ToString()] > 0;
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // updateView is optional; with no delegate the flags are set but no refresh is
            // requested.
            if (_parentController.updateView == null)
            {
                return;
            }
            _parentController.updateView(); // do something when it is finished
        }
    }
}
