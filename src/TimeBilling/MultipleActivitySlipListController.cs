/*
 * Loads the activity slips of one card within a date range into an editable list and saves only
 * the slips that were edited. Setting Card, DateFrom or DateTo resets the data, which makes
 * GetDataObjectList fetch the card's slips through the context container; OnAfterDataListLoaded
 * then attaches each slip's activity and stamps the list with the card id and today's date.
 * SaveChanges first lets the no-job and very-little-information alerts stop the save, then hands
 * the list to the PerformSave delegate, which the caller must assign beforehand.
 * SetContainerWithObjectsToProcess stages only dirty slips, and OnProcessContainerSuccess clears
 * their dirty flags afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using BWMigrationHelper;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
    /// <summary>
    ///     Controller for the multiple activity slips list.
    /// </summary>
    public class MultipleActivitySlipListController : BaseControllerRootEntity<IIntActivitySlipService, IActivitySlip, UIActivitySlipList, UIActivitySlip>, IMulitpleActivitySlipListController
    {
        #region constructor

        /// <summary>
        /// Builds the three alerts over a new MessageBoxAlert through the chained constructors.
        /// </summary>
        public MultipleActivitySlipListController() : this(new MessageBoxAlert())
        {
        }

        /// <summary>
        /// All three alerts share the one message box instance passed in.
        /// </summary>
        internal MultipleActivitySlipListController(IMessageBoxAlert messageBoxAlert) 
            : this(
                new MultipleActivitySlipDirtySaveChangesAlert(messageBoxAlert),
                new MultipleActivitySlipNoJobAssignedAlert(messageBoxAlert),
                new MultipleActivitySlipsVeryLittleInformationAlert(messageBoxAlert))
        {
        }
        /// <summary>
        /// Takes the alerts ready-made, so the save checks can be supplied from outside.
        /// </summary>
        internal MultipleActivitySlipListController(
            IMultipleActivitySlipDirtySaveChangesAlert isDirtySaveChangesConfirmation,
            IMultipleActivitySlipNoJobAssignedAlert noJobAssignedAlert,
            IMultipleActivitySlipsVeryLittleInformationAlert veryLittleInformationAlert)
        {
            LoadDataOnBackgroundWorker = true;

            _noJobAssignedAlert = noJobAssignedAlert;
            _veryLittleInformationAlert = veryLittleInformationAlert;
            _dirtySaveChangesAlert = isDirtySaveChangesConfirmation;

            // The range defaults to the whole month containing the client's today, from its first
            // day to its last day; assigning the backing fields here skips ResetData.
            _dateFrom = VALNEVIK.Huxley.Utilities.DateUtility.GetFirstDayOfThisMonth(VALNEVIK.Huxley.Utilities.DateUtility.TodayForClient());
            _dateTo = VALNEVIK.Huxley.Utilities.DateUtility.GetLastDayOfThisMonth(VALNEVIK.Huxley.Utilities.DateUtility.TodayForClient());
        }

        #endregion

        #region new properties

        /// <summary>
        ///     Gets the instance of multiple activity context
        /// </summary>
        public new IMultipleActivitySlipContext Context => (IMultipleActivitySlipContext)base.Context;

        /// <summary>
        ///     Gets or Sets the Activity Id
        /// </summary>
        public int ActivityId { get; set; }

        /// <summary>
        ///     Get the Card Type in text format
        /// </summary>
        public string CardTypeText => Card == null
            ? (CardType.Employee).GetLocalisedText(Context.ProductProfile)
            : Card.TypeText;

        #endregion

        /// <summary>
        /// The dirty-changes alert gets this controller and a callback; if it chooses to save, the
        /// callback runs SaveChanges as if Save had been clicked, and its result decides whether
        /// the dirty data counts as handled.
        /// </summary>
        public bool IsDirtyDataHandled()
        {
            return _dirtySaveChangesAlert.Handled(this, () => SaveChanges(new ButtonClickedArgs(BaseFormButtons.Save)));
        }

        #region Filter Params

        private readonly IMultipleActivitySlipDirtySaveChangesAlert _dirtySaveChangesAlert;

        private readonly IMultipleActivitySlipNoJobAssignedAlert _noJobAssignedAlert;

        private readonly IMultipleActivitySlipsVeryLittleInformationAlert _veryLittleInformationAlert;

        private UICardLookup _card;

        public UICardLookup Card
        {
            get => _card;
            set
            {
                // Assigning the current card again does nothing, so the list is not reloaded
                // needlessly.
                if (_card == value)
                {
                    return;
                }
                _card = value;
                // A new card means a different set of slips, so the data is reset and reloaded.
                ResetData(true);
            }
        }

        private DateTime _dateFrom;

        public DateTime DateFrom
        {
            get => _dateFrom;
            set
            {
                // Same rule as Card: only a real change of date resets the list.
                if (_dateFrom == value)
                {
                    return;
                }

                _dateFrom = value;
                ResetData(true);
            }
        }

        private DateTime _dateTo;

        public DateTime DateTo
        {
            get => _dateTo;
            set
            {
                if (_dateTo == value)
                {
                    return;
                }

                _dateTo = value;
                ResetData(true);
            }
        }

        #endregion Filter Params

        /// <summary>
        ///     called to save all changes
        /// </summary>
        public bool SaveChanges(ButtonClickedArgs args)
        {
            // Each alert returns false to cancel the save; FocusCell is passed so the alert has a
            // way to point at a cell in the grid.
            if (!_noJobAssignedAlert.Handled(CompanyPreferences, DataList, FocusCell))
            {
                return false;
            }

            if (!_veryLittleInformationAlert.Handled(DataList,FocusCell))
            {
                return false;
            }

            // PerformSave must already be set; a null result leaves both flags false and the
            // method returns false.
            var result = PerformSave(DataList);
            // A notification is fired only if something was edited, and the form closes only when
            // the save succeeded.
            args.FireNotification = result?.HasBeenEdited == true;
            args.CloseForm = result?.SaveSuccess == true;

            return result?.SaveSuccess == true;
        }

        /// <summary>
        /// The action to focus on a cell.
        /// </summary>
        public Action<string, int> FocusCell { get; set; }

        /// <summary>
        /// The function to perform the save.
        /// </summary>
        public Func<IEnumerable<IUIObject>, SaveResult> PerformSave { get; set; }

        /// <summary>
        /// whether the system data is dirty (contains unsaved data changes)
        /// </summary>
        public bool IsDirty => DataList?.Any(d => d.IsDirty) ?? false;

        #region Data Handling

        /// <summary>
        ///     Gets the list of Activity Slip, optionally using the cardId
        /// </summary>
        protected override IEnumerable<IActivitySlip> GetDataObjectList()
        {
            // Without a card there is nothing to load, so the list stays empty.
            if (Card == null)
            {
                return null;
            }

            // The container is asked for the slips of this card between DateFrom and DateTo
            // inclusive of whatever the context applies.
            var container = Context.GetContainerObject(Card.Id, DateFrom, DateTo);

            return container?.ActivitySlipSummary;
        }

        /// <summary>
        ///     Fire any code after the data list has been pulled down
        /// </summary>
        protected override void OnAfterDataListLoaded(UIActivitySlipList list)
        {
            foreach (var slip in DataList)
            {
                // Each slip's activity is looked up by id; slips whose activity is not found keep
                // no injected activity.
                var activity = GetActivitySlipInfo(slip.BusinessObject.ActivityId);
                if (activity != null)
                {
                    slip.InjectActivityBusinessObject(activity);
                }
            }

            // A list with no card is stamped with card id 0.
            list.CardId = Card == null ? 0 : Card.Id;
            list.SlipDate = VALNEVIK.Huxley.Utilities.DateUtility.TodayForClient();
        }

        /// <summary>
        /// Gets the individual activity slip summary
        /// </summary>
        /// <param name="id">the id of the activity</param>
        /// <returns></returns>
        private IActivity GetActivitySlipInfo(int id)
        {
            var container = Context.GetContainerObject();
            // SingleOrDefault throws if two activities share an id; a null container yields null.
            return container?.ActivityInfoList.SingleOrDefault(a => a.Id == id);
        }
        #endregion

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // The first entity parameter is read as a card id; 0 leaves Card unset, otherwise
            // setting Card triggers ResetData.
            var cardId = EntInfo.GetParameter<int>(0);
            if (cardId != 0)
            {
                Card = ConstructUIModelFromLookup<ICardLookup, UICardLookup>(cardId);
            }
        }

        #region staging

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Containers of any other type are left untouched.
            if (!(container is IMultipleActivitySlipContainer activitySlipContainer))
            {
                return;
            }

            // A fresh list is built on every call so that only slips dirty right now are sent,
            // never unchanged ones.
            activitySlipContainer.ActivitySlipSummary = new List<IActivitySlip>();
            foreach (var slip in DataList)
            {
                if (slip.IsDirty)
                {
                    activitySlipContainer.ActivitySlipSummary.Add(slip.BusinessObject);
                }
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Clearing the dirty flags after success makes IsDirty false and stops the same slips
            // from being staged again.
            foreach (var slip in DataList)
            {
                slip.ResetIsDirty();
            }
        }
        #endregion
    }
}
