/*
 * Builds the flattened journal-transaction list that a recap or preview screen shows for one
 * business event. The event comes from the first entry of `EntInfo.Parameters`, and the service
 * previews it into journal transactions. `RecapUtility` then turns those into display rows, which
 * are cached in this controller. On every read, the rows are stamped with a display type: foreign
 * currency when the originating currency differs from the company's local currency. Subclasses can
 * change where the journal transactions come from and which currency counts as originating.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.API.Entities.Exceptions;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Resources.Extensions;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.API.Services.Accounting;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class RecapTransactionsController<IServ, IEventObj, UIEntEventList, UIEntEvent> : BaseControllerEvent<IServ, IEventObj, UIEntEventList, UIEntEvent>, IRecapTransactionsController
        where IServ : class, IEventService<IEventObj>
        where IEventObj : class, IBusinessEventBase
        where UIEntEventList : class, IUIEntityList<UIEntEvent, IEventObj>
        where UIEntEvent : class, IUIEntity<IEventObj>
    {
        /// <summary>
        /// Cache of the display rows. It is filled once, on the first read of `JournalList` that
        /// finds an event, and is not rebuilt later.
        /// </summary>
        private IEnumerable<UIJournalTransactionFlat> _journalList;
        

        protected UIEntEvent CurrentEvent
        {
            // A first parameter that is not a `UIEntEvent` gives null through `as`, the same as an
            // empty parameter list.
            get { return EntInfo.Parameters.Any()? EntInfo.Parameters[0] as UIEntEvent : null; }
        }

        public virtual IEnumerable<UIJournalTransactionFlat> JournalList
        {
            get
            {
                // With no event the cache stays null, so reads return null until an event is
                // present.
                if (_journalList == null && CurrentEvent != null)
                {
                    // RecapTransactionsController used for showing journal transactions for
                    // both "Recap" and "Preview" in Cash actions.
                    var journalTransactions = GetJournalTransactions();

                    _journalList = RecapUtility.GetJournalList(journalTransactions, Context);
                }

                if (_journalList == null)
                    return _journalList;

                // A sequence that is not already a list is materialised here, so the display type
                // is set on the same items that are returned.
                var journals = _journalList as IList<UIJournalTransactionFlat> ?? _journalList.ToList();

                // The display type is worked out again on every read, so the cached rows follow
                // the current originating currency.
                journals.ForEach(f => { f.RecapDisplayType = RecapDisplayType; });

                return journals;
            }
        }


        public RecapDisplayType RecapDisplayType
        {
            // Example: local "AUD" and originating "USD" give `ForeignCurrency`; both "AUD" give
            // `Default`.
            get { return IsForeignCurrency() ? RecapDisplayType.ForeignCurrency : RecapDisplayType.Default; }
        }

        public string LocalCurrency
        {
            get { return Context.CompanySettings.LocalCurrencyFormat.CurrencyCode; }
        }

        public virtual string OriginatingCurrency
        {
            // By default originating equals local, so this class alone always yields `Default`
            // display.
            get { return LocalCurrency; }
        }

        public string GetGroupText(UIJournalTransactionFlat transaction)
        {
            // in Pay Superannuation and Pay Employee templates, we need to show account name in headers instead of contact's name
            // Contact is something like: "Contribution Contact" or "Super fund", which is not what we want to display
            var isArLiveTemplate = GetType() == typeof(PayEmployeeTemplateRecapARLiveController) || GetType() == typeof(PaySuperannuationRecapController);

            return RecapUtility.GetGroupText(transaction, ProductProfile, isArLiveTemplate);
        }


        protected virtual IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Needs a non-null `CurrentEvent`; `JournalList` calls this only after checking that.
            return ObjectService.PreviewEvent(CurrentEvent.BusinessObject);
        }

        private bool IsForeignCurrency()
        {
            // C# string inequality is ordinal, so codes that differ only in letter case count as
            // different currencies.
            return LocalCurrency != OriginatingCurrency;
        }
    }
}
