/*
 * Runs a card-to-contact synchronisation screen by preparing services and a SynchroniseCards
 * helper, then passing folder, item and contact work to that helper. On import, CreateCard maps
 * one contact's names, addresses, tags and custom fields onto a new or existing card. AddNewCard
 * or UpdateExistingCard then saves the card, stores employee payroll details when the payroll
 * service exists, and writes the record id back to the contact. The import flag, the inactive-card
 * flag, the four counters and the log lines are static fields, so every controller instance in the
 * process shares them. saveLog writes the totals and the log lines to the import or export log
 * file, chosen by IsImport. OnAfterInitializedController has to run before any method that uses
 * _syncCards, _cardService or the user settings, because all of them stay null until then.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.MsOffice.Integration;
using VALNEVIK.Huxley.MsOffice.Integration.ExOutlook;
using VALNEVIK.Huxley.MsOffice.Integration.OutlookSync;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync
{
    /// <summary>
    /// Hides the base Context with a typed one and adds the sync operations and counters that a
    /// screen drives card by card.
    /// </summary>
    public class OutlookSynchronisationController : BaseController
    {
        #region "Members"

        #region Private Members

        //Service Members
        private ICardService _cardService = null;
        /// <summary>
        /// Created in OnAfterInitializedController, but no method shown here reads it.
        /// </summary>
        private IPresentationService _presCardService = null;
        /// <summary>
        /// Assigned only when the compliance region is AU. SaveEmployeeDetails and
        /// GetEmployeePayrollDetailsByEmployee check it for null, which skips all payroll work in
        /// other regions.
        /// </summary>
        private IIntEmployeePayrollDetailsService _employeePayrollDetailsService = null;
        /// <summary>
        /// Created lazily by whichever of GetCardList or the LookupService property runs first.
        /// Both share this one instance.
        /// </summary>
        private IPresentationLookupService _lookupService = null;
        /// <summary>
        /// Public and assigned only for the AU region. GetEmployeeClassification returns null while
        /// it is unset.
        /// </summary>
        public IIntEmploymentClassificationService _employmentClassificationService = null;
        /// <summary>
        /// The same service instance is given to _syncCards, and categories uses it to resolve
        /// system tags by name.
        /// </summary>
        private ITagService _iIntTagService = null;
        /// <summary>
        /// Used to load and save every user property this controller reads.
        /// </summary>
        private IUserPropertyService _userPropertyService = null;

        //Core class 
        private ISynchroniseCards _syncCards = null;

        //Variables
        private bool _updateAll;
        /// <summary>
        /// Static, so a value set through IsImport on one controller is seen by all other instances
        /// in the process.
        /// </summary>
        private static bool _Import = false;
        /// <summary>
        /// Static. GetCardList reads it at call time to decide whether hidden cards are returned.
        /// </summary>
        private static bool _syncInActiveCards = false;
        /// <summary>
        /// The counters are static and are never reset inside this class. A caller that starts a
        /// new run must zero them through the property setters.
        /// </summary>
        private static int _totalCardsAdded = 0;
        private static int _totalCardsUpdated = 0;
        /// <summary>
        /// Exposed as TotalCardsSkipped. No method shown here changes it, so only outside callers
        /// do.
        /// </summary>
        private static int _cardsSkipped = 0;
        /// <summary>
        /// Incremented by each failure path in the add and update methods, both the card-to-contact
        /// ones and the contact-to-card ones.
        /// </summary>
        private static int _cardsRejected = 0;
        /// <summary>
        /// Public, static and writable. The file name is appended to the per-user application data
        /// path by ImportLogFilePathName.
        /// </summary>
        public static string OUTLOOK_SYNC_IMPORT_LOGFILE = "outlooksync_importlog.txt";
        /// <summary>
        /// Export counterpart of the name above, used by ExportLogFilePathName.
        /// </summary>
        public static string OUTLOOK_SYNC_EXPORT_LOGFILE = "outlooksync_exportlog.txt";

        /// <summary>
        /// Static, so lines logged by one instance show up in any other instance's saved log. The
        /// list is only created on the first read of LogStrings.
        /// </summary>
        private static IList<string> _logStrings;

        //User Settings
        private IUserPropertyString _userSetting1;
        /// <summary>
        /// With _userSetting1 and _userSetting3, this holds a user property whose value names a
        /// contact field for one card custom field slot. Each setting is null when the property is
        /// missing or has another type, because of the as cast.
        /// </summary>
        private IUserPropertyString _userSetting2;
        private IUserPropertyString _userSetting3;
        /// <summary>
        /// Holds the default-folder flag read by IsImportExportToDefaultFolder. Its Value is
        /// nullable.
        /// </summary>
        private IUserPropertyBool _userSetting4;
        /// <summary>
        /// Loaded lazily by GetExportInactiveCardUserProperty. It must have been loaded, for
        /// instance through IsExportInactiveCard, before SaveSyncUpdateRuleUserProperty reads IsNew
        /// on it.
        /// </summary>
        private IUserPropertyBool _exportInactiveCard;
        /// <summary>
        /// Loaded lazily by GetSyncUpdateRuleUserProperty, through LastSelectedUpdateRule. Like the
        /// field above, it must be loaded before either save method runs.
        /// </summary>
        private IUserPropertyInt _syncUpdateRule;

        //Cached card lookups
        private IList<ICardLookup> _cachedCustomer;
        /// <summary>
        /// Each of these four lists is filled on the first GetCardList call for its card type and
        /// reused afterwards. Cards added after that first call are not seen by this controller
        /// instance.
        /// </summary>
        private IList<ICardLookup> _cachedEmployee;
        private IList<ICardLookup> _cachedPersonal;
        private IList<ICardLookup> _cachedSupplier;

        #endregion

        #region Protected Members

        #endregion

        #endregion

        #region "Constructors"

        /// <summary>
        /// Called once, in OnAfterInitializedController, to build the folder object that
        /// SynchroniseCards is constructed with.
        /// </summary>
        private readonly Func<IExMAPIFolder> _exMapiFolderFactory;

        /// <summary>
        /// Uses a factory that creates an ExMAPIFolder.
        /// </summary>
        public OutlookSynchronisationController() : this(() => new ExMAPIFolder())
        {
        }
        /// <summary>
        /// Takes any folder factory, for example a test double. A null factory is rejected here,
        /// before initialisation can call it.
        /// </summary>
        public OutlookSynchronisationController(Func<IExMAPIFolder> exMapiFolderFactory)
        {
            if (exMapiFolderFactory == null)
            {
                throw new ArgumentNullException("exMapiFolderFactory");
            }
            _exMapiFolderFactory = exMapiFolderFactory;
        }


        #endregion

        #region "Get/Set Properties"

        /// <summary>
        /// Casts the base context on every read. A context of any other type throws
        /// InvalidCastException.
        /// </summary>
        public new OutlookSyncContext Context { get { return (OutlookSyncContext)base.Context; } }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Order matters here: the card, presentation and user property services come first, then
        /// the sync helper, then the helper's defaults and its optional payroll and tag services.
        /// The parameter-driven card type and the custom field settings come last, and those
        /// settings are pushed into the helper.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            _cardService = this.Context.CreateService<ICardService>();
            _presCardService = this.Context.CreateService<IPresentationService>();
            _userPropertyService = this.Context.CreateService<IUserPropertyService>();

            // A COMException from the folder factory or from the SynchroniseCards constructor is
            // rethrown as a HuxleyIntegrationException with MSOffice_AccessDenied. Other exception
            // types pass through unchanged.
            try
            {
                //Instantiate SyncCards Class
                _syncCards = new SynchroniseCards(this.Context.ProductProfile, _exMapiFolderFactory());
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new HuxleyIntegrationException(ExceptionCodes.MSOffice_AccessDenied, ex, "An error occurred while attempting to use Outlook.");
            }
            // Set straight after construction, so the helper has its default identifier before any
            // sync call.
            _syncCards.DefaultCardIdentifier = Languages.DEFAULT_CARD_ID;

            // Payroll services exist only for the AU region. Elsewhere both payroll fields stay
            // null and the helper's payroll properties are left unset.
            if (this.Context.ProductProfile.ComplianceRegion == ComplianceRegion.AU)
            {
                _employeePayrollDetailsService = this.Context.CreateService<VALNEVIK.Huxley.API.Services.PayrollAU.IIntEmployeePayrollDetailsService>();
                _syncCards.IntEmployeePayrollDetailsService = _employeePayrollDetailsService;

                _employmentClassificationService = this.Context.CreateService<VALNEVIK.Huxley.API.Services.PayrollAU.IIntEmploymentClassificationService>();
                _syncCards.IntEmploymentClassificationService = _employmentClassificationService;
            }

            // The tag service is created in every region, because categories needs it whenever a
            // contact has categories.
            _iIntTagService = this.Context.CreateService<ITagService>();
            _syncCards.IntTagService = _iIntTagService;

            // DefaultCardType changes only when Parameters has at least two entries and the second
            // is a boxed CardType. Otherwise it keeps its default value.
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Count() > 1)
                {
                    if (EntInfo.Parameters[1] is CardType)
                    {
                        // The boxed enum goes through Convert.ToInt16 and is cast back to
                        // CardType, which yields the same member for values within Int16 range.
                        DefaultCardType = (CardType)System.Convert.ToInt16(EntInfo.Parameters[1]);
                    }
                }
            }

            // Each setting is looked up by a Languages resource name. SetcustomFields and
            // IsImportExportToDefaultFolder later compare the Name against IntegrationResrc
            // resources before using the setting.
            _userSetting1 = (_userPropertyService.GetPropertyByName(Languages.Outlook_Settings_CustomField1) as IUserPropertyString);
            _userSetting2 = (_userPropertyService.GetPropertyByName(Languages.Outlook_Settings_CustomField2) as IUserPropertyString);
            _userSetting3 = (_userPropertyService.GetPropertyByName(Languages.Outlook_Settings_CustomField3) as IUserPropertyString);
            _userSetting4 = (_userPropertyService.GetPropertyByName(Languages.Outlook_Settings_DefaultFolder) as IUserPropertyBool);

            // Passes all four settings to the helper, even when some are null.
            _syncCards.setCustomisedUserProperty(_userSetting1, _userSetting2, _userSetting3, _userSetting4);
        }

        /// <summary>
        /// Returns cached lookups for Customer, Employee, Personal and Supplier, and an empty
        /// sequence for any other type. Hidden cards are filtered out unless SyncInActiveCards is
        /// true.
        /// </summary>
        public IEnumerable<ICardLookup> GetCardList(CardType cardType)
        {
            IEnumerable<ICardLookup> allCards = null;

            // Same lazy creation as in the LookupService property. Either one can run first.
            if (_lookupService == null)
                _lookupService = this.Context.CreateService<IPresentationLookupService>();

            switch (cardType)
            {
                case CardType.Customer:
                    if (this._cachedCustomer == null)
                    {
                        this._cachedCustomer = this._lookupService.GetAllCustomerLookups();
                    }
                    allCards = this._cachedCustomer;
                    break;
                case CardType.Employee:
                    if (this._cachedEmployee == null)
                    {
                        this._cachedEmployee = this._lookupService.GetAllEmployeeLookups();
                    }
                    allCards = this._cachedEmployee;
                    break;
                case CardType.Personal:
                    if (this._cachedPersonal == null)
                    {
                        this._cachedPersonal = this._lookupService.GetAllPersonalLookups();
                    }
                    allCards = this._cachedPersonal;
                    break;
                case CardType.Supplier:
                    if (this._cachedSupplier == null)
                    {
                        this._cachedSupplier = this._lookupService.GetAllSupplierLookups();
                    }
                    allCards = this._cachedSupplier;
                    break;
                default:
                    allCards = Enumerable.Empty<ICardLookup>();
                    break;
            };

            // The filter is chosen when this method is called. For example, with 5 cached
            // customers of which 2 have IsVisible false, a call returns 5 while SyncInActiveCards
            // is true and 3 while it is false.
            if (SyncInActiveCards)
                return allCards;
            else
                return allCards.Where(x => x.IsVisible == true);
        }

        /// <summary>
        /// Adds up the GetCardList count for each listed type. An empty list gives 0, and a type
        /// listed twice is counted twice. For example, 3 visible customers plus 2 visible suppliers
        /// gives 5.
        /// </summary>
        public int TotalCards(List<CardType> listCardType)
        {
            return listCardType.Sum(cardType => (GetCardList(cardType)).Count());
        }

        /// <summary>
        /// Goes straight to the card service. Whatever it returns for an unknown id is returned
        /// unchanged.
        /// </summary>
        public ICard GetCardById(int cardId)
        {
            return _cardService.GetItemById(cardId);
        }

        /// <summary>
        /// Stores the rule as rule.GetHashCode(). The LastSelectedUpdateRule getter casts the
        /// stored int back to SyncUpdateRules, so the two conversions have to round-trip.
        /// </summary>
        public void SaveSyncUpdateRuleUserProperty(SyncUpdateRules rule, bool ExportInactiveCard)
        {
            _syncUpdateRule.Value = rule.GetHashCode();
            _exportInactiveCard.Value = ExportInactiveCard;
            SaveSyncUpdateRuleUserProperty();
        }

        /// <summary>
        /// Inserts each property while it is new and updates it afterwards. The field is replaced
        /// with the object the service returns, so the next save starts from the stored version.
        /// </summary>
        public void SaveSyncUpdateRuleUserProperty()
        {
            //update the existing user setting
            if (_syncUpdateRule.IsNew)
            {
                _syncUpdateRule = (IUserPropertyInt)this._userPropertyService.InsertProperty(_syncUpdateRule);
            }
            else
            {
                _syncUpdateRule = (IUserPropertyInt)this._userPropertyService.UpdateProperty(_syncUpdateRule);
            }

            if (_exportInactiveCard.IsNew)
            {
                _exportInactiveCard = (IUserPropertyBool)this._userPropertyService.InsertProperty(_exportInactiveCard);
            }
            else
            {
                _exportInactiveCard = (IUserPropertyBool)this._userPropertyService.UpdateProperty(_exportInactiveCard);
            }
        }
        /// <summary>
        /// Shortcut that uses the cached property when there is one.
        /// </summary>
        private IUserPropertyInt GetSyncUpdateRuleUserProperty()
        {
            return GetSyncUpdateRuleUserProperty(false);
        }
        /// <summary>
        /// Reloads by the fixed constant name when nothing is cached or when forceRetrieve is true.
        /// When the store has no such property, a new one is built for the current user with AtoO
        /// as its value. Nothing is saved here.
        /// </summary>
        private IUserPropertyInt GetSyncUpdateRuleUserProperty(Boolean forceRetrieve)
        {
            if (_syncUpdateRule == null || forceRetrieve)
                _syncUpdateRule = (IUserPropertyInt)this._userPropertyService.GetPropertyByName(VALNEVIK.Huxley.UI.Resources.Constants.OutlookSync_UpdateRulesUserProperty_Constant);
            if (_syncUpdateRule == null)
                _syncUpdateRule = this._userPropertyService.GetNewUserPropertyInt(VALNEVIK.Huxley.UI.Resources.Constants.OutlookSync_UpdateRulesUserProperty_Constant, this.Context.CurrentUser.Id, SyncUpdateRules.AtoO.GetHashCode());

            return _syncUpdateRule;
        }
        /// <summary>
        /// Same pattern for the export-inactive flag, with false as the value for a newly built
        /// property. The property is only saved by SaveSyncUpdateRuleUserProperty.
        /// </summary>
        private IUserPropertyBool GetExportInactiveCardUserProperty(bool forceRetrieve)
        {
            if (_exportInactiveCard == null || forceRetrieve)
                _exportInactiveCard = (IUserPropertyBool)this._userPropertyService.GetPropertyByName(VALNEVIK.Huxley.UI.Resources.Constants.OutlookSync_ExportInactiveCardUserProperty_Constant);
            if (_exportInactiveCard == null)
                _exportInactiveCard = this._userPropertyService.GetNewUserPropertyBool(VALNEVIK.Huxley.UI.Resources.Constants.OutlookSync_ExportInactiveCardUserProperty_Constant, this.Context.CurrentUser.Id, false);

            return _exportInactiveCard;
        }

        #region GET\SET PUBLIC PROPERTY
        /// <summary>
        /// Per-instance field, unlike the static flags and counters below it.
        /// </summary>
        public bool SyncUpdateAll
        {
            get { return _updateAll; }
            set { _updateAll = value; }
        }

        /// <summary>
        /// Chooses the import or the export log file in saveLog. It is static, so one instance's
        /// setting applies to all of them.
        /// </summary>
        public bool IsImport
        {
            get { return _Import; }
            set { _Import = value; }
        }

        /// <summary>
        /// Read by GetCardList on each call.
        /// </summary>
        public bool SyncInActiveCards
        {
            get { return _syncInActiveCards; }
            set { _syncInActiveCards = value; }
        }

        /// <summary>
        /// Set to -1 by a failed AddCardToOutlook and reduced by one by a failed AddNewCard.
        /// </summary>
        public int TotalCardsAdded
        {
            get { return _totalCardsAdded; }
            set { _totalCardsAdded = value; }
        }

        /// <summary>
        /// Set to -1 by a failed UpdateCardToOutlook and reduced by one by a failed
        /// UpdateExistingCard.
        /// </summary>
        public int TotalCardsUpdated
        {
            get { return _totalCardsUpdated; }
            set { _totalCardsUpdated = value; }
        }

        public int TotalCardsSkipped
        {
            get { return _cardsSkipped; }
            set { _cardsSkipped = value; }
        }

        /// <summary>
        /// Raised by one on every failure path in the four add and update methods.
        /// </summary>
        public int TotalCardsRejected
        {
            get { return _cardsRejected; }
            set { _cardsRejected = value; }
        }

        /// <summary>
        /// Assigned in OnAfterInitializedController from the second entity parameter when that
        /// parameter is a CardType.
        /// </summary>
        public CardType DefaultCardType { get; set; }

        /// <summary>
        /// Both accessors load the property first, so they can run before any save. The setter only
        /// changes the value in memory, and SaveSyncUpdateRuleUserProperty is what stores it.
        /// </summary>
        public SyncUpdateRules LastSelectedUpdateRule
        {
            get { GetSyncUpdateRuleUserProperty(); return (SyncUpdateRules)_syncUpdateRule.Value; }
            set { GetSyncUpdateRuleUserProperty(); _syncUpdateRule.Value = value.GetHashCode(); }
        }

        /// <summary>
        /// The property's Value is a nullable bool, so the getter needs a stored or defaulted value
        /// that is not null. The setter, like the one above, only changes the value in memory.
        /// </summary>
        public bool IsExportInactiveCard
        {
            get { GetExportInactiveCardUserProperty(false); return _exportInactiveCard.Value.Value; }
            set { GetExportInactiveCardUserProperty(false); _exportInactiveCard.Value = value; }
        }

        /// <summary>
        /// Creates a list on first read. Setting it to null makes the next read start a fresh empty
        /// list.
        /// </summary>
        public IList<string> LogStrings
        {
            get
            {
                if (_logStrings == null)
                    _logStrings = new List<string>();
                return _logStrings;
            }
            set
            {
                _logStrings = value;
            }
        }
        #endregion

        #region "Public Sync Methods"

        /// <summary>
        /// Conflict will hit when 
        /// </summary>
        /// <param name="card">Card card object which need to check it exist in contacts.</param>
        /// <param name="cItem">ContactItem contact object which need to check it exist in cards.</param>
        /// <returns>True: When card not exist in contact or contact not exist in card</returns>
        public bool IsConflict(IIntCard card, IExContactItem cItem)
        {
            // Passes straight to the sync helper.
            return _syncCards.IsConflict(card, cItem);
        }

        public bool FolderExists(string folderName)
        {
            return _syncCards.FolderExists(folderName);
        }

        /// <summary>
        /// Any exception from the helper is rethrown as a HuxleyIntegrationException with the
        /// OutlookSynchronise code.
        /// </summary>
        public void CreateOutlookFolder(string folderName)
        {
            try
            {
                _syncCards.CreateOutlookFolder(folderName);
            }
            catch (Exception ex)
            {
                throw new HuxleyIntegrationException(ExceptionCodes.OutlookSynchronise, ex, "Method ItemExists in SynchronisationFormView");
            }
        }

        /// <summary>
        /// When the default-folder setting is on, folderName is ignored and only card is required.
        /// Otherwise both card and a non-empty folderName are required. A missing argument throws
        /// NullReferenceException, which the first catch turns into a null-argument integration
        /// error.
        /// </summary>
        public bool ItemExists(IIntCard card, string folderName)
        {
            try
            {
                if (IsImportExportToDefaultFolder())
                {
                    if (card == null)
                        throw new NullReferenceException();
                    return _syncCards.ItemExists(card);
                }
                else
                {
                    if (card == null || string.IsNullOrEmpty(folderName))
                        throw new NullReferenceException();
                    return _syncCards.ItemExists(card, folderName);
                }
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException raised inside the helper also ends up here and gets the
                // same null-argument message.
                throw new HuxleyIntegrationException(ExceptionCodes.OutlookSynchronise, ex, "Argument of type Icard is null");
            }
            catch (Exception ex)
            {
                throw new HuxleyIntegrationException(ExceptionCodes.OutlookSynchronise, ex, "Method ItemExists in SynchronisationFormView");
            }
        }

        /// <summary>
        /// Passes folderName to the helper even when the default-folder setting is on.
        /// </summary>
        public IExContactItem GetContactItem(IIntCard card, string folderName)
        {
            return _syncCards.GetContactItem(card, folderName);
        }

        /// <summary>
        /// A SystemException from the helper is swallowed. TotalCardsUpdated becomes -1 and
        /// TotalCardsRejected goes up by one. Exceptions that do not derive from SystemException
        /// propagate to the caller.
        /// </summary>
        public void UpdateCardToOutlook(IIntCard card, string folderName)
        {
            try
            {
                _syncCards.UpdateCardToOutlook(card, folderName);
            }
            catch (SystemException)
            {
                TotalCardsUpdated = -1;
                TotalCardsRejected += 1;
            }
        }
        /// <summary>
        /// In default-folder mode, a null card becomes a wrapped null-argument exception. In folder
        /// mode, no check is made here and folderName is passed through as given.
        /// </summary>
        public void AddCardToOutlook(IIntCard card, string _folderName)
        {
            try
            {
                if (IsImportExportToDefaultFolder())
                {
                    if (card == null)
                        throw new NullReferenceException();
                    _syncCards.AddCardToOutlook(card);
                }
                else
                {
                    _syncCards.AddCardToOutlook(card, _folderName);
                }
            }
            catch (NullReferenceException ex)
            {
                throw new HuxleyIntegrationException(ExceptionCodes.OutlookSynchronise, ex, "Argument of type Icard is null");
            }
            catch (Exception)
            {
                // Every other exception is swallowed. For example, with TotalCardsRejected at 2, a
                // failed add leaves TotalCardsAdded at -1 and TotalCardsRejected at 3.
                TotalCardsAdded = -1;
                TotalCardsRejected += 1;
            }
        }

        /// <summary>
        /// Shares the _lookupService field with GetCardList, so both use the same instance.
        /// </summary>
        protected IPresentationLookupService LookupService
        {
            get
            {
                if (_lookupService == null)
                    _lookupService = this.Context.CreateService<IPresentationLookupService>();
                return _lookupService;
            }
        }

        /// <summary>
        /// Returns the helper's item collection for the named folder without filtering it.
        /// </summary>
        public IExItems GetContactsFromOutlook(string _folderName)
        {
            return _syncCards.GetContactsFromOutlook(_folderName);
        }

        /// <summary>
        /// Converts a Outlook contact into a VALNEVIK Card Object
        /// </summary>
        /// <param name="contact">Contact Contact object for (Outlook or Act) conversion.</param>
        /// <param name="card">Card Card type that will be converted.</param>
        /// <param name="cType">CardType Is either Customer, Supplier or Employee VALNEVIK Card.</param>
        /// <param name="ignoreBlankFields">Option used for deciding if blank fields should be used as overwrites.</param>
        /// <returns>card converted card object.</returns>
        public ICard CreateCard(IExContactItem contact, ICard card, CardType cType, bool ignoreBlankFields)
        {
            // When card is null, a blank card of cType is created, and its IsIndividual flag comes
            // from the contact's company name. A card that is passed in keeps its own
            // IsIndividual. All later mappings apply to both paths.
            if (card == null)
            {
                //Create the VALNEVIK Card object
                switch (cType)
                {
                    case CardType.Customer:
                        card = this._cardService.GetNewCustomer();
                        break;
                    case CardType.Employee:
                        card = this._cardService.GetNewEmployee();
                        break;
                    case CardType.Personal:
                        card = this._cardService.GetNewPersonal();
                        break;
                    case CardType.Supplier:
                        card = this._cardService.GetNewSupplier();
                        break;
                    default:
                        card = this._cardService.GetNewItem();
                        break;
                }
                // This runs only for new cards, so an existing card is never switched between
                // individual and company here.
                setIndividual(contact, card);
            }

            // A Body that equals the notes label is ignored. Otherwise every occurrence of the
            // label followed by a newline is stripped, so a Body of the label, a newline and "call
            // back" becomes "call back".
            if (!String.IsNullOrEmpty(contact.Body) && contact.Body != IntegrationResrc.Outlook_Notes_Field)
                card.Notes = contact.Body.Replace(IntegrationResrc.Outlook_Notes_Field + Environment.NewLine, String.Empty);

            // Without ignoreBlankFields, an empty User1 gives DEFAULT_CARD_ID. With it, an empty
            // User1, or one equal to DEFAULT_CARD_ID, keeps the card's current identifier, and any
            // other User1 replaces it.
            if (!ignoreBlankFields)
                card.Identifier = String.IsNullOrEmpty(contact.User1) ? Languages.DEFAULT_CARD_ID : CheckNullString(contact.User1);
            else
                card.Identifier = String.IsNullOrEmpty(contact.User1) || contact.User1 == Languages.DEFAULT_CARD_ID ? CheckNullString(card.Identifier) : CheckNullString(contact.User1);

            //further implementation for Categories
            //to map it to tag
            if (!String.IsNullOrEmpty(contact.Categories))
                categories(contact, (IIntCard)card);

            // Tags are rebuilt from Categories only when Categories is non-empty, so an empty
            // Categories leaves the existing tags alone. Custom fields are always processed.
            SetcustomFields(contact, (IIntCard)card, ignoreBlankFields);

            //This mapping group same property names with first and last name in card, and we only need one set of name mapping
            if (card.IsIndividual)
            {
                // Individuals take FirstName into Name2 and LastName into Name. Companies take
                // only CompanyName. With ignoreBlankFields, an empty contact value keeps the
                // card's value: Name "Smith" with an empty LastName stays "Smith".
                card.Name2 = ignoreBlankFields ? IgnoreBlankField(card.Name2, contact.FirstName) : CheckNullString(contact.FirstName);
                card.Name = ignoreBlankFields ? IgnoreBlankField(card.Name, contact.LastName) : CheckNullString(contact.LastName);
            }
            else
            { card.CompanyName = ignoreBlankFields ? IgnoreBlankField(card.CompanyName, contact.CompanyName) : CheckNullString(contact.CompanyName); }

            //Business Address
            IAddress address = GetAddressByIndex(card, 1);
            // The existing first address is reused when there is one, so address fields not mapped
            // below keep their values.
            if (address == null) address = this._cardService.GetNewAddress();

            // Non-employee cards take the contact's business address and phones, with the mobile
            // number in Phone03. Employee cards take the home address, with the mobile number in
            // Phone02. Both take the business fax.
            if (card.Type != CardType.Employee)
            {
                address.Street = ignoreBlankFields ? IgnoreBlankField(address.Street, contact.BusinessAddressStreet) : CheckNullString(contact.BusinessAddressStreet);
                address.City = ignoreBlankFields ? IgnoreBlankField(address.City, contact.BusinessAddressCity) : CheckNullString(contact.BusinessAddressCity);
                address.State = ignoreBlankFields ? IgnoreBlankField(address.State, contact.BusinessAddressState) : CheckNullString(contact.BusinessAddressState);
                address.PostalCode = ignoreBlankFields ? IgnoreBlankField(address.PostalCode, contact.BusinessAddressPostalCode) : CheckNullString(contact.BusinessAddressPostalCode);
                address.Country = ignoreBlankFields ? IgnoreBlankField(address.Country, contact.BusinessAddressCountry) : CheckNullString(contact.BusinessAddressCountry);

                address.Phone01 = ignoreBlankFields ? IgnoreBlankField(address.Phone01, contact.BusinessTelephoneNumber) : CheckNullString(contact.BusinessTelephoneNumber);
                address.Phone02 = ignoreBlankFields ? IgnoreBlankField(address.Phone02, contact.Business2TelephoneNumber) : CheckNullString(contact.Business2TelephoneNumber);
                address.Phone03 = ignoreBlankFields ? IgnoreBlankField(address.Phone03, contact.MobileTelephoneNumber) : CheckNullString(contact.MobileTelephoneNumber);

                address.Fax = ignoreBlankFields ? IgnoreBlankField(address.Fax, contact.BusinessFaxNumber) : CheckNullString(contact.BusinessFaxNumber);

                address.Email = ignoreBlankFields ? IgnoreBlankField(address.Email, contact.Email1Address) : CheckNullString(contact.Email1Address);
                address.WebAddress = ignoreBlankFields ? IgnoreBlankField(address.WebAddress, contact.WebPage) : CheckNullString(contact.WebPage);
            }
            else
            {
                //if card type employee, map the home address and phone
                address.Street = ignoreBlankFields ? IgnoreBlankField(address.Street, contact.HomeAddressStreet) : CheckNullString(contact.HomeAddressStreet);
                // Employees leave Phone03 unchanged, because only two phone slots are mapped in
                // this branch.
                address.City = ignoreBlankFields ? IgnoreBlankField(address.City, contact.HomeAddressCity) : CheckNullString(contact.HomeAddressCity);
                address.State = ignoreBlankFields ? IgnoreBlankField(address.State, contact.HomeAddressState) : CheckNullString(contact.HomeAddressState);
                address.PostalCode = ignoreBlankFields ? IgnoreBlankField(address.PostalCode, contact.HomeAddressPostalCode) : CheckNullString(contact.HomeAddressPostalCode);
                address.Country = ignoreBlankFields ? IgnoreBlankField(address.Country, contact.HomeAddressCountry) : CheckNullString(contact.HomeAddressCountry);

                address.Phone01 = ignoreBlankFields ? IgnoreBlankField(address.Phone01, contact.HomeTelephoneNumber) : CheckNullString(contact.HomeTelephoneNumber);
                address.Phone02 = ignoreBlankFields ? IgnoreBlankField(address.Phone02, contact.MobileTelephoneNumber) : CheckNullString(contact.MobileTelephoneNumber);
                address.Fax = ignoreBlankFields ? IgnoreBlankField(address.Fax, contact.BusinessFaxNumber) : CheckNullString(contact.BusinessFaxNumber);

                address.Email = ignoreBlankFields ? IgnoreBlankField(address.Email, contact.Email1Address) : CheckNullString(contact.Email1Address);
                address.WebAddress = ignoreBlankFields ? IgnoreBlankField(address.WebAddress, contact.WebPage) : CheckNullString(contact.WebPage);
            }

            // Removing key 1 first means Add never meets an existing entry for that key. This
            // attaches a new address and puts back a reused one.
            card.Addresses.Remove(1);
            card.Addresses.Add(1, address);

            //Remaining Address
            IAddress address2 = GetAddressByIndex(card, 2);
            // The second address slot takes the contact's "other" address, its second email and
            // its other phone. The other fax number goes into Phone03, not Fax.
            if (address2 == null) address2 = this._cardService.GetNewAddress();

            address2.Street = ignoreBlankFields ? IgnoreBlankField(address2.Street, contact.OtherAddressStreet) : CheckNullString(contact.OtherAddressStreet);
            address2.City = ignoreBlankFields ? IgnoreBlankField(address2.City, contact.OtherAddressCity) : CheckNullString(contact.OtherAddressCity);
            address2.State = ignoreBlankFields ? IgnoreBlankField(address2.State, contact.OtherAddressState) : CheckNullString(contact.OtherAddressState);
            address2.PostalCode = ignoreBlankFields ? IgnoreBlankField(address2.PostalCode, contact.OtherAddressPostalCode) : CheckNullString(contact.OtherAddressPostalCode);
            address2.Country = ignoreBlankFields ? IgnoreBlankField(address2.Country, contact.OtherAddressCountry) : CheckNullString(contact.OtherAddressCountry);

            address2.Email = ignoreBlankFields ? IgnoreBlankField(address2.Email, contact.Email2Address) : CheckNullString(contact.Email2Address);
            address2.Phone01 = ignoreBlankFields ? IgnoreBlankField(address2.Phone01, contact.OtherTelephoneNumber) : CheckNullString(contact.OtherTelephoneNumber);
            address2.Phone03 = ignoreBlankFields ? IgnoreBlankField(address2.Phone03, contact.OtherFaxNumber) : CheckNullString(contact.OtherFaxNumber);

            card.Addresses.Remove(2);
            card.Addresses.Add(2, address2);

            //Remaining Address
            IAddress address3 = GetAddressByIndex(card, 3);
            if (address3 == null) address3 = this._cardService.GetNewAddress();
            // Only Email3Address is mapped onto address 3.
            address3.Email = ignoreBlankFields ? IgnoreBlankField(address3.Email, contact.Email3Address) : CheckNullString(contact.Email3Address);

            // Customers and suppliers get the company's default tax codes on every call, including
            // updates of existing cards. Employee and Personal cards get no defaults.
            switch (cType)
            {
                case CardType.Customer:
                    this.setCustomerDefault(card);
                    break;
                case CardType.Supplier:
                    this.setSupplierDefault(card);
                    break;
                case CardType.Employee:
                    break;
                case CardType.Personal:
                    break;
            }

            return card;
        }

        /// <summary>
        /// For example, CompanyName "Acme" gives false, and a null or "" CompanyName gives true.
        /// </summary>
        private void setIndividual(IExContactItem contact, ICard card)
        {
            // A null or empty company name means individual.
            card.IsIndividual = string.IsNullOrEmpty(contact.CompanyName) ? true : false;
        }

        /// <summary>
        /// set tax code of Custmoer to Default value
        /// </summary>
        /// <param name="card"></param>
        private void setCustomerDefault(ICard card)
        {
            // Overwrites the tax code and freight tax code with the company preferences. A
            // customer without SellingDetails is left unchanged.
            VALNEVIK.Huxley.API.Entities.ICustomer toCard = (VALNEVIK.Huxley.API.Entities.ICustomer)card;

            if (toCard.SellingDetails == null) return;

            toCard.SellingDetails.TaxCodeId = Context.CompanyPreferences.DefaultCustomerTaxStatusTaxCodeId;
            toCard.SellingDetails.FreightTaxCodeId = Context.CompanyPreferences.DefaultCustomerFreightTaxCodeId;
        }

        /// <summary>
        /// set tax code id of Suuplier to Default'
        /// </summary>
        /// <param name="card"></param>
        private void setSupplierDefault(ICard card)
        {
            // Same as setCustomerDefault, using BuyingDetails and the supplier default
            // preferences.
            VALNEVIK.Huxley.API.Entities.ISupplier toCard = (VALNEVIK.Huxley.API.Entities.ISupplier)card;

            if (toCard.BuyingDetails == null) return;

            toCard.BuyingDetails.TaxCodeId = Context.CompanyPreferences.DefaultSupplierTaxStatusTaxCodeId;
            toCard.BuyingDetails.FreightTaxCodeId = Context.CompanyPreferences.DefaultSupplierFreightTaxCodeId;
        }

        /// <summary>
        /// Each of the three custom field slots (index 0, 1, 2) is filled only when its user
        /// setting exists under the expected name. The user setting's value names which contact
        /// field to read.
        /// </summary>
        private void SetcustomFields(IExContactItem contactItem, IIntCard card, Boolean ignoreBlankFields)
        {
            // A slot missing from CustomFieldValues is skipped, not created. fieldText is
            // reassigned before each use, so a value never carries over from one slot to the next.
            ICardCustomFieldValue _cardFieldValue;
            String fieldText = string.Empty;

            //Update first custom field
            if (_userSetting1 != null && _userSetting1.Name == IntegrationResrc.Outlook_Settings_CustomField1)
            {
                //select firstor default card custom field list for card custom field 1
                _cardFieldValue = (from x in card.CustomFieldValues where x.Index == 0 select x).FirstOrDefault();
                // if found then get mapped outlook property value and update card custom field
                if (_cardFieldValue != null)
                {
                    // For example, a setting whose value equals Outlook_Field_Spouse copies
                    // contact.Spouse. A value naming no known field gives an empty string, which
                    // keeps the old value under ignoreBlankFields and blanks the slot otherwise.
                    fieldText = GetCardCustomFieldValue(contactItem, _userSetting1.Value);
                    // The slot's value is overwritten with the mapped contact data.
                    _cardFieldValue.Value = ignoreBlankFields ? IgnoreBlankField(_cardFieldValue.Value, fieldText) : fieldText;
                }
            }

            //Update second custom field
            if (_userSetting2 != null && _userSetting2.Name == IntegrationResrc.Outlook_Settings_CustomField2)
            {
                _cardFieldValue = (from x in card.CustomFieldValues where x.Index == 1 select x).FirstOrDefault();
                if (_cardFieldValue != null)
                {
                    fieldText = GetCardCustomFieldValue(contactItem, _userSetting2.Value);
                    _cardFieldValue.Value = ignoreBlankFields ? IgnoreBlankField(_cardFieldValue.Value, fieldText) : fieldText;
                }
            }

            //Update third custom field
            if (_userSetting3 != null && _userSetting3.Name == IntegrationResrc.Outlook_Settings_CustomField3)
            {
                _cardFieldValue = (from x in card.CustomFieldValues where x.Index == 2 select x).FirstOrDefault();
                if (_cardFieldValue != null)
                {
                    fieldText = GetCardCustomFieldValue(contactItem, _userSetting3.Value);
                    _cardFieldValue.Value = ignoreBlankFields ? IgnoreBlankField(_cardFieldValue.Value, fieldText) : fieldText;
                }
            }
        }

        //return user Property string according to valuemapped
        private string GetCardCustomFieldValue(IExContactItem contact, string fieldName)
        {
            // The field name is compared with four resource names in turn. The two date fields are
            // formatted with ToShortDateString under the current culture, and any other name gives
            // an empty string.
            if (fieldName == IntegrationResrc.Outlook_Field_Anniversary)
                return contact.Anniversary.ToShortDateString();
            else if (fieldName == IntegrationResrc.Outlook_Field_Birthday)
                return contact.Birthday.ToShortDateString();
            else if (fieldName == IntegrationResrc.Outlook_Field_Categories)
                return contact.Categories;
            else if (fieldName == IntegrationResrc.Outlook_Field_Spouse)
                return contact.Spouse;
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns early when there is no payroll service (outside AU) or the card is not an
        /// employee. It also returns early when the Employee_Payroll_Year_End_Adjustments default
        /// account has no id or the id 0. Otherwise the payroll details are filled from the contact
        /// and inserted or updated.
        /// </summary>
        private void SaveEmployeeDetails(IExContactItem contactItem, ICard card)
        {
            if (_employeePayrollDetailsService == null || card.Type != CardType.Employee)
                return;

            //To save any employee payroll details throw webservice, object new            
            UIEmployee uiEmployee = new UIEmployee(card as IEmployee);
            uiEmployee.SetContext(this.Context);

            IUIDefaultAccount defAcc = this.Context.DefaultAccounts.FirstOrDefault(e => e.SettingType == DefaultAccountSettingType.Employee_Payroll_Year_End_Adjustments);
            if (!defAcc.AccountId.HasValue || defAcc.AccountId.Value == 0)
                return;

            SetEmployeeDetails(contactItem, uiEmployee.PayrollDetails.BusinessObject);

            if (uiEmployee.PayrollDetails.BusinessObject.IsNew)
            {
                // A new details record is linked to the employee before insert. An existing one
                // already carries its EmployeeId.
                uiEmployee.PayrollDetails.BusinessObject.EmployeeId = uiEmployee.Id;
                _employeePayrollDetailsService.InsertItem(uiEmployee.PayrollDetails.BusinessObject);
            }
            else
            {
                //update the initiated payroll details object into EE
                _employeePayrollDetailsService.UpdateItem(uiEmployee.PayrollDetails.BusinessObject);
            };
        }

        /// <summary>
        /// A Birthday equal to the fixed DateTime in the comparison clears DateOfBirth, and any
        /// other date is copied. Gender is copied only when it is specified. A non-blank JobTitle
        /// is matched exactly against classification descriptions, so "Clerk" matching a
        /// classification with Id 7 stores 7, while no match or an empty list stores null. A blank
        /// JobTitle also stores null.
        /// </summary>
        private IEmployeePayrollDetails SetEmployeeDetails(IExContactItem contactItem, IEmployeePayrollDetails iEmpPayrollDetails)
        {
            // Set Date of birth detail for employee
            if (contactItem.Birthday != new DateTime(4501, 1, 1))
                iEmpPayrollDetails.DateOfBirth = contactItem.Birthday;
            else
                iEmpPayrollDetails.DateOfBirth = null;

            // Get Gender Detail for employee           
            if (!contactItem.Gender.Equals(VALNEVIK.Huxley.API.Entities.Gender.NotSpecified))
                iEmpPayrollDetails.EmployeeGender = contactItem.Gender;           

            // Get Job Title for employee
            if (!string.IsNullOrWhiteSpace(contactItem.JobTitle))
            {
                // If the lookup service came back null, the classification id is left as it was.
                if (this.LookupService != null)
                {
                    var allEmploymentClassifications = this.LookupService.GetAllEmploymentClassificationLookups();
                    if (allEmploymentClassifications.Any())
                    {
                        var allClassification = allEmploymentClassifications.FirstOrDefault(x => x.Description == contactItem.JobTitle);
                        iEmpPayrollDetails.EmploymentClassificationId = (allClassification != null) ? (int?)allClassification.Id : null;
                    }
                    else
                    {
                        iEmpPayrollDetails.EmploymentClassificationId = null;
                    }
                }
            }
            else
            {
                iEmpPayrollDetails.EmploymentClassificationId = null;
            }

            return iEmpPayrollDetails;
        }

        /// <summary>
        /// Checks if the parsed string is null and if so returns newInstance
        /// </summary>
        /// <param name="str">str string to check for nullvalue.</param>
        /// <returns>string Returns either newInstance or existing str object.</returns>
        private static string CheckNullString(string str)
        {
            // Every field copy in CreateCard that does not use IgnoreBlankField goes through this
            // method.
            return str.IsNullReturnEmpty();
        }

        /// <summary>
        /// Only null or "" count as blank, so whitespace still overwrites. IgnoreBlankField("Main
        /// St", "") returns "Main St", and IgnoreBlankField("Main St", "High St") returns "High
        /// St".
        /// </summary>
        private static string IgnoreBlankField(string originalStr, string newStr)
        {
            if (string.IsNullOrEmpty(newStr))
                return originalStr;
            return newStr;
        }

        /// <summary>
        /// Retrieves an instance of IHEmployeePayrollDetails for a given Card Id, retrieved based on Employee only
        /// </summary>
        /// <param name="cardId">cardId Cards Id retrieving IHEmployeePayrollDetails for.</param>
        /// <returns>IHEmployeePayrollDetails Returns instance based on Employee, NULL if WS instance doesn't exist.</returns>
        public IEmployeePayrollDetails GetEmployeePayrollDetailsByEmployee(int cardId)
        {
            // Returns null outside the AU region, where the payroll service was never created.
            if (_employeePayrollDetailsService == null)
                return null;

            return _employeePayrollDetailsService.GetEmployeePayrollDetailsByEmployee(cardId);
        }

        public IEmploymentClassification GetEmployeeClassification(int employmentClassificationId)
        {
            // Returns null outside the AU region, where the classification service was never
            // created.
            if (_employmentClassificationService == null)
                return null;

            return _employmentClassificationService.GetItemById(employmentClassificationId);

        }

        /// <summary>
        /// Searches by key and returns the first matching address, or null when the card has no
        /// address with that key.
        /// </summary>
        private static IAddress GetAddressByIndex(ICard entity, int index)
        {
            foreach (KeyValuePair<int, IAddress> kvp in entity.Addresses)
            {
                if (kvp.Key == index)
                {
                    return kvp.Value;
                }
            }
            return null;
        }

        public String Categories(ICard card)
        {
            return _syncCards.categories(card);
        }

        /// <summary>
        /// A contact needs a company name or a last name. A contact with only a FirstName, or a
        /// null item, gives false.
        /// </summary>
        public bool IsItemValid(IExContactItem item)
        {
            if (item != null)
                if (!String.IsNullOrEmpty(item.CompanyName) || !String.IsNullOrEmpty(item.LastName))
                    return true;

            return false;
        }

        /// <summary>
        /// Checks whether a card exists for a given Outlook contact
        /// </summary>
        /// <param name="contact">contact The outlook contact to look up.</param>
        /// <returns>True if a card was found for the contact.</returns>
        public Boolean CardExists(IExContactItem contact)
        {
            // Runs the full lookup in GetCardForContact, including the name search, so a contact
            // can count as existing even without a matching id or identifier.
            return (GetCardForContact(contact) != null);
        }

        public ICard GetCardForContact(IExContactItem contact)
        {
            // Lookup order is record id, then identifier (skipped when User1 is the default id),
            // then a name search. A null or non-numeric record id is looked up as 0.
            int recordId;
            if (!int.TryParse(contact.CustomerID, out recordId))
                recordId = 0;
            // A CustomerID of "abc" or null becomes 0, and that 0 is still passed to GetItemById.
            ICard card = this._cardService.GetItemById(recordId);

            // The identifier lookup runs only when User1 differs from the default id, so contacts
            // with the default identifier go straight to the name search.
            if (card == null && contact.User1 != Languages.DEFAULT_CARD_ID)
                card = this._cardService.GetCardByIdentifier(contact.User1);

            //if the card is not found in the card table, then probably it has been merged with another card
            //In this situation, we will search the card table by the other fields in the card to find the merged card
            if (card == null)
            {
                IPresentationCardFileService presentationCardFileService = this.Context.CreateService<IPresentationCardFileService>();
                // When the card file service cannot be created, the name search is skipped and the
                // result stays null.
                if (presentationCardFileService != null)
                {
                    IList<ICardSummary> cardSummaries = presentationCardFileService.GetCardSummary(0, contact.LastName, contact.FirstName, contact.CompanyName).ToList();
                    if (cardSummaries.Count > 0)
                    {
                        // When several summaries match the names, the first one in the order the
                        // service returns them is used.
                        card = this._cardService.GetItemById(cardSummaries.ElementAt(0).Id);
                    }
                }
            }

            return card;
        }

        //SetCardCategory from Contact
        private void categories(IExContactItem contact, IIntCard card)
        {
            // Categories are split on commas and each part is trimmed, then matched by exact name
            // against system tags only. The card's tags are cleared first, so only matched tags
            // remain. For example, "Red, Gold" with only a system tag "Gold" leaves one tag.
            String[] catArr = contact.Categories.Split(',');
            IEnumerable<ITag> selectedTag = _iIntTagService.GetAllItems().Where(x => x.IsSystem == true);

            card.Tags.Clear();
            ITag tag;

            foreach (String str in catArr)
            {
                tag = selectedTag.Where(x => x.Name == str.Trim()).FirstOrDefault();
                if (tag != null)
                {
                    card.Tags.Add(tag.Id);
                }
            }
        }

        //Update Existing Card
        /// <summary>
        /// Updates a VALNEVIK card, for a given Outlook contact.
        /// </summary>
        /// <param name="card">card The VALNEVIK Card To be updated .</param>
        /// <param name="contact">contact The outlook contact object to update the VALNEVIK.Huxley.Business.Entities.Cards.Card with.</param>
        public void UpdateExistingCard(ICard card, IExContactItem contact)
        {
            // Saves the card, then, for employees, the payroll details, then writes the record id
            // back to the contact. A failure in any of those steps counts as a rejected update.
            // For example, 10 updated and 0 rejected becomes 9 and 1, and the exception is
            // rethrown.
            try
            {
                var updatedCard = this._cardService.UpdateItem(card);
                if (updatedCard != null)
                {
                    if (updatedCard.Type == CardType.Employee)
                    {
                        // The type is read from the card returned by the service, not from the
                        // card passed in.
                        SaveEmployeeDetails(contact, updatedCard);
                    }
                    UpdateRecordIdToContact(contact, updatedCard);
                }
            }
            catch (Exception)
            {
                TotalCardsUpdated--;
                TotalCardsRejected++;
                throw;
            }
        }

        /// <summary>
        /// Same flow as UpdateExistingCard, using InsertItem. On failure TotalCardsAdded drops by
        /// one and TotalCardsRejected rises by one before the rethrow.
        /// </summary>
        public void AddNewCard(ICard card, IExContactItem contact)
        {
            try
            {
                var newcard = this._cardService.InsertItem(card);
                if (newcard != null)
                {
                    if (newcard.Type == CardType.Employee)
                    {
                        SaveEmployeeDetails(contact, newcard);
                    }
                    // The inserted card carries the new record id, which is written back to the
                    // contact. GetCardForContact can then find the card by id on a later run.
                    UpdateRecordIdToContact(contact, newcard);
                }
            }
            catch (Exception)
            {
                TotalCardsAdded--;
                TotalCardsRejected++;
                throw;
            }
        }

        /// <summary>
        /// Converts the helper's string type into a CardType, and getOutlookCardType below does the
        /// reverse.
        /// </summary>
        public CardType getCardType(string outlookType)
        {
            return _syncCards.GetCardType(outlookType);
        }

        public string getOutlookCardType(CardType cType)
        {
            return _syncCards.GetOutlookCardType(cType);
        }

        /// <summary>
        /// True only when the setting exists, its Name matches the IntegrationResrc resource and
        /// its Value is true. A null Value counts as false.
        /// </summary>
        public Boolean IsImportExportToDefaultFolder()
        {
            return (_userSetting4 != null && _userSetting4.Name == IntegrationResrc.Outlook_Settings_DefaultFolder) ? _userSetting4.Value.GetValueOrDefault() : false;
        }

        #endregion

        //Clean up sync Classes
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first, then the helper reference is dropped. The helper
            // is not disposed here.
            base.Dispose(disposing);
            _syncCards = null;
        }
        /// <summary>
        /// Updates the CustomerID of a Outlook contact with an existing record of Card
        /// </summary>
        /// <param name="contact">contact The Outlook contact to update.</param>
        /// <param name="card">card Card to retrieve the id from.</param>
        public void UpdateRecordIdToContact(IExContactItem contact, ICard card)
        {
            // Called by AddNewCard and UpdateExistingCard after a successful save.
            _syncCards.UpdateRecordIdToContact(contact, card);
        }

        //Check if the contact is from the selected CardType
        public Boolean ContactIsCardType(IExContactItem contact, CardType cType)
        {
            // A User2 that matches the type string decides the result. Otherwise, default-folder
            // mode requires Categories to contain the type text, and folder mode accepts any
            // contact. For a CardType outside the four cases, the text is empty, IndexOf returns
            // 0, and any non-null Categories matches.
            Boolean isCardType = contact.User2 == GetUser2StringFromCardType(cType);

            if (!isCardType)
            {
                if (IsImportExportToDefaultFolder())
                {
                    isCardType = (contact.Categories != null && contact.Categories.IndexOf(GetCategoriesTypeStringFromCardType(cType)) > -1);
                }
                else
                {
                    isCardType = true;
                }
            }
            return isCardType;
        }

        /// <summary>
        /// These strings are compared with contact.User2. The *_Text strings in the next method are
        /// searched for in Categories.
        /// </summary>
        protected String GetUser2StringFromCardType(CardType cType)
        {
            switch (cType)
            {
                case CardType.Customer:
                    return IntegrationResrc.Outlook_Type_CUSTTYPE;
                case CardType.Employee:
                    return IntegrationResrc.Outlook_Type_EMPTYPE;
                case CardType.Personal:
                    return IntegrationResrc.Outlook_Type_PERSTYPE;
                case CardType.Supplier:
                    return IntegrationResrc.Outlook_Type_VENDTYPE;
                default:
                    return string.Empty;
            }
        }

        protected String GetCategoriesTypeStringFromCardType(CardType cType)
        {
            switch (cType)
            {
                case CardType.Customer:
                    return IntegrationResrc.Outlook_Type_CUSTTYPE_Text;
                case CardType.Employee:
                    return IntegrationResrc.Outlook_Type_EMPTYPE_Text;
                case CardType.Personal:
                    return IntegrationResrc.Outlook_Type_PERSTYPE_Text;
                case CardType.Supplier:
                    return IntegrationResrc.Outlook_Type_VENDTYPE_Text;
                default:
                    return string.Empty;
            }
        }

        #region Logging

        /// <summary>
        /// Joins the application data path and the file name with a backslash. The true argument is
        /// passed on as is.
        /// </summary>
        public string ImportLogFilePathName
        {
            get
            {
                return Context.GetCurrentUserApplicationDataPath(true) + "\\" + OUTLOOK_SYNC_IMPORT_LOGFILE;
            }
        }

        public string ExportLogFilePathName
        {
            get
            {
                return Context.GetCurrentUserApplicationDataPath(true) + "\\" + OUTLOOK_SYNC_EXPORT_LOGFILE;
            }
        }

        /// <summary>
        /// A COMException while building the line gives "Access Denied" instead of an exception.
        /// Other exceptions propagate.
        /// </summary>
        public String GetLogString(ICard card)
        {
            try
            {
                return _syncCards.GenLogString(card);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return "Access Denied";
            }
        }

        public String GetLogString(IExContactItem contact)
        {
            try
            {
                return _syncCards.GenLogString(contact);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return "Access Denied";
            }
        }

        /// <summary>
        /// Each log line starts with its outcome (Skip, Exception or Reject) and a comma, followed
        /// by the helper's description of the item.
        /// </summary>
        public void LogSkipItem(ICard card)
        {
            LogStrings.Add("Skip," + GetLogString(card));
        }

        public void LogSkipItem(IExContactItem contact)
        {
            LogStrings.Add("Skip," + GetLogString(contact));
        }

        /// <summary>
        /// Either argument may be null. The exception's full ToString text is added as a separate
        /// line after the item line.
        /// </summary>
        public void LogExceptionItem(ICard card, Exception ex)
        {
            if (card != null)
            {
                LogStrings.Add("Exception," + GetLogString(card));
            }
            if (ex != null)
            {
                LogStrings.Add(ex.ToString());
            }
        }

        public void LogExceptionItem(IExContactItem contact, Exception ex)
        {
            if (contact != null)
            {
                LogStrings.Add("Exception," + GetLogString(contact));
            }

            if (ex != null)
            {
                LogStrings.Add(ex.ToString());
            }
        }

        public void LogRejectItem(ICard card)
        {
            LogStrings.Add("Reject," + GetLogString(card));
        }

        public void LogRejectItem(IExContactItem contact)
        {
            LogStrings.Add("Reject," + GetLogString(contact));
        }

        /// <summary>
        /// A missing file is ignored, and any failure to delete is swallowed.
        /// </summary>
        private void DeleteExistingLogFile(string logFileName)
        {
            if (File.Exists(logFileName))
            {
                try
                {
                    File.Delete(logFileName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Does nothing when the target folder does not exist. Otherwise the file is overwritten,
        /// because StreamWriter with a path does not append.
        /// </summary>
        private void SaveResultToLogFile(string logFileName)
        {
            string tmpLogName = logFileName;

            if (!Directory.Exists(Path.GetDirectoryName(tmpLogName)))
                return;
            else
            {
                // Errors from creating the writer, such as access being refused, happen outside
                // the try and reach the caller.
                using (StreamWriter sw = new StreamWriter(tmpLogName))
                {
                    try
                    {
                        // For example, 3 added and 1 updated produce the lines "3 records added."
                        // and "1 records updated.", followed by the skipped and rejected lines.
                        // Then come a blank line, "Summary " and one line per log string.
                        sw.WriteLine(string.Format("{0} records added.", TotalCardsAdded));
                        sw.WriteLine(string.Format("{0} records updated.", TotalCardsUpdated));
                        sw.WriteLine(string.Format("{0} records skipped.", TotalCardsSkipped));
                        sw.WriteLine(string.Format("{0} records rejected.", TotalCardsRejected));
                        sw.WriteLine();
                        sw.WriteLine("Summary ");
                        foreach (String str in LogStrings)
                        {
                            sw.WriteLine(str);
                        }
                        sw.WriteLine();
                    }
                    catch { }
                    finally
                    {
                        // Flushes and closes even when a write fails. The surrounding using then
                        // disposes the closed writer again.
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
        }
        /// <summary>
        /// IsImport selects the import log path, and otherwise the export path is used. LogStrings
        /// and the counters are not cleared, so a later save repeats earlier lines unless the
        /// caller resets them.
        /// </summary>
        public void saveLog()
        {
            String fileName = (IsImport) ? ImportLogFilePathName : ExportLogFilePathName;
            SaveResultToLogFile(fileName);
        }
        #endregion

        #endregion

    }
}
