/*
 * Shows and edits the contact log entries of one card. ContactLogFilter holds that card, a from/to
 * date range and a date-filter switch, and writes every date it is given to a store.
 * OnAfterInitializedController builds the filter from the card id parameter and then creates the
 * view controller, so it must run before any list or item method. GetDataObjectList, GetNewItem
 * and GetDataObject all read the card from ListFilter. SetFilter swaps the filter and reloads the
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    /// <summary>
    /// Both date setters write through to the store, so a range chosen in one filter becomes the
    /// starting range of the next filter built on the same store.
    /// </summary>
    public class ContactLogFilter
    {
        private UICard _card;
        private ICompanyFileStore _store;

        private DateTime _fromDate;
        private DateTime _toDate;

        /// <summary>
        /// Reads the stored dates and assigns them through the setters, so the fallback date is
        /// written back to the store when no value was stored. Example: no stored from date gives
        /// the first of the current month, which is then saved.
        /// </summary>
        public ContactLogFilter(UICard card, ICompanyFileStore store)
        {
            _card = card;
            _store = store;

            // Grab the last used from/to dates
            var dummy = this.LastUsedFromDate;
            this.FromDate = this.LastUsedFromDate;

            dummy = this.LastUsedToDate;
            this.ToDate = this.LastUsedToDate;
        }

        /// <summary>
        /// Falls back to the first day of the client's current month.
        /// </summary>
        public DateTime LastUsedFromDate
        {
            get
            {
                var firstDateOfMonth = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient());

                return _store.GetDateTime(StoreKeys.ContactLogListFromDate, firstDateOfMonth);
            }
            set
            {
                _store.SetDateTime(StoreKeys.ContactLogListFromDate, value);
            }
        }

        /// <summary>
        /// Falls back to the client's current date.
        /// </summary>
        public DateTime LastUsedToDate
        {
            get
            {
                return _store.GetDateTime(StoreKeys.ContactLogListToDate, DateUtility.TodayForClient());
            }
            set
            {
                _store.SetDateTime(StoreKeys.ContactLogListToDate, value);
            }
        }

        /// <summary>
        /// True by default, so a new filter limits the list to its date range.
        /// </summary>
        private bool useDateFilter = true;

        public UICard Card
        {
            get
            {
                return _card;
            }
            set
            {
                _card = value;
            }
        }

        public bool UseDateFilter
        {
            get
            {
                return useDateFilter;
            }

            set
            {
                useDateFilter = value;
            }
        }

        /// <summary>
        /// DateTime.MinValue means unset; the getter then loads the stored value. The setter
        /// updates both the field and the store.
        /// </summary>
        public DateTime FromDate
        {
            get
            {
                if (_fromDate == DateTime.MinValue)
                {
                    _fromDate = this.LastUsedFromDate;
                }

                return _fromDate;
            }
            set
            {
                _fromDate = value;

                this.LastUsedFromDate = value;
            }
        }

        /// <summary>
        /// Same pattern as FromDate: MinValue reloads from the store, and setting writes through to
        /// it.
        /// </summary>
        public DateTime ToDate
        {
            get
            {
                if (_toDate == DateTime.MinValue)
                {
                    _toDate = this.LastUsedToDate;
                }

                return _toDate;
            }
            set
            {
                _toDate = value;

                this.LastUsedToDate = value;
            }
        }
    }

    public class ContactLogController : BaseControllerRootEntity<IContactLogService,
        IContactLog, UIContactLog>
    {
        /// <summary>
        /// Created during initialisation and replaced by SetFilter; its Card is null when no card
        /// id parameter was given.
        /// </summary>
        private ContactLogFilter _listFilter;

        /// <summary>
        /// Uses an as-cast, so this is null under any other context type, unlike ContactLogContext
        /// below, which throws.
        /// </summary>
        private ContactLogListContext ContactLogListContext
        {
            get { return Context as ContactLogListContext; }
        }

        private ContactLogContext ContactLogContext
        {
            get { return (ContactLogContext)Context; }
        }

        protected override void OnAfterInitializedController()
        {
            var card = GetCardParameter();

            //if the parameter id is different than 0 we assume that the user wants a contact log
            //related to a card so that is why we throw an exception and force them to exit.
            if (GetCardIdParameter() > 0
                && card == null)
                throw new HuxleyUIException(UIExceptionCode.CardIdInvalid);

            // Passing SessionStore makes the remembered date range come from the session store.
            _listFilter = new ContactLogFilter(card, this.SessionStore);

            // The view reads ListFilter from this controller on every load, so the filter must
            // exist first.
            _presentationController = new ContactLogControllerView(this);

            if (ContactLogListContext != null)
            {
                var containerobject = ContactLogListContext.GetContainerObject();
            }
        }

        public ContactLogControllerView ViewController
        {
            get
            {
                return base.ViewController as ContactLogControllerView;
            }
        }

        public override IContactLog GetNewItem()
        {
            // Needs a filter whose Card is set. The new entry's ContactDate is stamped with the
            // client's current date.
            var container = ContactLogContext.GetNewContainerObject(_listFilter.Card.Id);
            container.ContactLog.ContactDate = DateUtility.TodayForClient();
            return container.ContactLog;
        }

        protected override System.Collections.Generic.IEnumerable<IContactLog> GetDataObjectList()
        {
            if (ListFilter != null && ListFilter.Card != null)
            {
                // Lists only the filter card's entries, newest first; with no card the result is
                // an empty sequence.
                return from cl in ObjectService.GetAllItems()
                       where cl.CardId == _listFilter.Card.Id
                       orderby cl.ContactDate descending
                       select cl;
            }
            else
            {
                return new List<IContactLog>().AsEnumerable().OrderByDescending(x => x.ContactDate);
            }
        }

        private ICardService CardService
        {
            get
            {
                // Calls CreateService on every access rather than caching the service.
                return Context.CreateService<ICardService>(false);
            }
        }

        public bool CardExists
        {
            get
            {
                // Queries the service by id on each read, so a card deleted after the filter was
                // built reports false.
                return ListFilter != null && ListFilter.Card != null
                    && CardService != null
                    && CardService.GetItemById(ListFilter.Card.Id) != null;
            }
        }

        public override IContactLog GetDataObject()
        {
            // Returns an entry only when the filter has a card and EntInfo.Id is set; otherwise
            // returns null.
            if (ListFilter != null && ListFilter.Card != null)
            {
                if (EntInfo.Id != null)
                {
                    return ContactLogContext.GetContainerObject((int)EntInfo.Id).ContactLog;
                }
            }

            return null;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {

            // Other container types are ignored; a contact log container receives the current
            // record's business object.
            var objectContainerAll = container as IContactLogContainer;

            if (objectContainerAll == null)
            {
                return;
            }

            objectContainerAll.ContactLog = this.DataRecord.BusinessObject;
        }


        private int GetCardIdParameter()
        {
            // Returns 0 for a missing, null, empty-string or non-int first parameter. Example:
            // Parameters {"12"} gives 0 because a string is not an int.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Length > 0 && EntInfo.Parameters[0] != null)
            {
                if (EntInfo.Parameters[0].ToString() != String.Empty)
                {
                    if (EntInfo.Parameters[0] is int)
                        return (int)EntInfo.Parameters[0];
                }
            }
            return 0;
        }

        public UICard GetCardParameter()
        {
            // Returns null when the id is 0 or the service finds no card. A found card is wrapped
            // in a UICard and given this context.
            int cardID = GetCardIdParameter();

            if (cardID > 0)
            {
                ICard card = CardService.GetItemById(cardID);
                if (card != null)
                {
                    var newUICard = new UICard(card);

                    newUICard.SetContext(Context);
                    return newUICard;
                }
            }
            return null;
        }

        public void RemoveLogFromCard(UIContactLogSummary log)
        {
            IEnumerable<VALNEVIK.Huxley.API.Core.Validation.IValidationResult> lstDeleteResults;

            // The first delete reports warnings through lstDeleteResults. When it returns false,
            // subscribers see them in the event args, and a second delete runs only if a handler
            // sets Proceed.
            if (!ObjectService.DeleteItem(log.Id, out lstDeleteResults))
            {
                var confirmationEvent = new WarningsConfirmationEventArgs(lstDeleteResults);
                OnDeleteWarningsRaised(confirmationEvent);

                if (confirmationEvent.Proceed)
                {
                    ObjectService.DeleteItem(log.Id);
                }
            }
        }

        public void SetFilter(ContactLogFilter filter)
        {
            _listFilter = filter;
            // ResetData makes the list reload under the new filter's card and dates.
            ResetData();
        }

        public ContactLogFilter ListFilter
        {
            get { return _listFilter; }
        }
    }
}
