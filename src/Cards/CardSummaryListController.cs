/*
 * Builds a filtered, name-sorted list of card summaries for a card list screen and carries out
 * actions on chosen cards: toggling active status, mail merge letters, copying addresses,
 * attachment flags, tooltips and entitlement checks. Data flows from GetDataObjectList, which
 * reads the cards of the context's container object, into PerformFiltering. PerformFiltering
 * narrows them by the card type in _filterType, the advanced filter settings, the three
 * custom-list ids and the inactive flag. The CardAdvanceFilterSettings setter picks the
 * custom-list ids using the _filterType current at assignment, so SetFilterType must run before
 * the settings are assigned for the ids to match the shown type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using BrightSword.SwissKnife;

using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ServiceModel;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;

using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Interfaces;
using VALNEVIK.Huxley.UI.API.Interfaces.Controlling;

using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.FacadeModel;

using VALNEVIK.Huxley.MsOffice.Integration;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;

using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.Utilities.Win32;

using VALNEVIK.Huxley.UI.Framework.Controls.Grids;
using VALNEVIK.Huxley.UI.Framework.Exception;

using ApplicationServices = VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    /// <summary>
    /// List controller whose business objects are ICardSummary items shown as UICardSummary rows,
    /// backed by IPresentationCardFileService as its object service.
    /// </summary>
    public class CardSummaryListController : BaseControllerBusinessObject<IPresentationCardFileService, ICardSummary, UICardSummary>
    {
        /// <summary>
        /// Chooses the card type kept by PerformFiltering and which per-type custom-list ids the
        /// settings setter copies.
        /// </summary>
        private CardSearchType _filterType;
        /// <summary>
        /// Uses an as-cast, so it is null when the base context is not an ICardListContext; the
        /// members below dereference it without a check.
        /// </summary>
        private ICardListContext Context { get { return base.Context as ICardListContext; } }

        /// <summary>
        /// Starts with a default instance, so PerformFiltering can read its properties before any
        /// settings are assigned.
        /// </summary>
        private ICardAdvanceFilterSettings _cardAdvanceFilterSettings = new CardAdvanceFilterSettings();

        /// <summary>
        /// Custom-list value ids for the current card type; null means that list adds no filter.
        /// </summary>
        private int? _customlist1;
        private int? _customlist2;
        private int? _customlist3;

        /// <summary>
        /// False hides inactive cards in PerformFiltering; true applies no status filter at all.
        /// </summary>
        private bool _showInactive = false;

        public CardSummaryListController() : base()
        {
            LoadDataOnBackgroundWorker = true;
        }

        #region service and dependency

        public IPresentationCardFileService CardFileService { get { return ObjectService; } }

        #endregion
        #region Data Operation

        /// <summary>
        /// Sets the data population mode type.
        /// </summary>
        /// <param name="filterType">The filter type.</param>
        public void SetFilterType(CardSearchType filterType)
        {
            // Changing the type does not re-derive _customlist1..3; they keep the values chosen
            // for the earlier type until CardAdvanceFilterSettings is assigned again.
            this._filterType = filterType;
            ResetData(false);
        }

        public bool IsAllowedToCombineCards(UICardSummary card)
        {
            var test = false;
            if (card != null)
            {
                // Only non-employee cards may be combined; a null card gives false.
                test = card.Type != CardType.Employee;
            }
            return test;
        }

        public ICardAdvanceFilterSettings CardAdvanceFilterSettings
        {
            get
            {
                return this._cardAdvanceFilterSettings;
            }
            set
            {
                this._cardAdvanceFilterSettings = value;
                // All three ids are cleared first, so a filter type with no case below, such as
                // one outside the four listed, leaves no custom-list filter. Example: with
                // _filterType Supplier and SupplierCustomListValue1Id = 7, _customlist1 becomes 7
                // and the customer, employee and personal ids are ignored.
                _customlist1 = null;
                _customlist2 = null;
                _customlist3 = null;
                switch (_filterType)
                {
                    case CardSearchType.Customer:
                        _customlist1 = _cardAdvanceFilterSettings.CustomerCustomListValue1Id;
                        _customlist2 = _cardAdvanceFilterSettings.CustomerCustomListValue2Id;
                        _customlist3 = _cardAdvanceFilterSettings.CustomerCustomListValue3Id;
                        break;
                    case CardSearchType.Supplier:
                        _customlist1 = _cardAdvanceFilterSettings.SupplierCustomListValue1Id;
                        _customlist2 = _cardAdvanceFilterSettings.SupplierCustomListValue2Id;
                        _customlist3 = _cardAdvanceFilterSettings.SupplierCustomListValue3Id;
                        break;
                    case CardSearchType.Employee:
                        _customlist1 = _cardAdvanceFilterSettings.EmployeeCustomListValue1Id;
                        _customlist2 = _cardAdvanceFilterSettings.EmployeeCustomListValue2Id;
                        _customlist3 = _cardAdvanceFilterSettings.EmployeeCustomListValue3Id;
                        break;
                    case CardSearchType.Personal:
                        _customlist1 = _cardAdvanceFilterSettings.PersonalCustomListValue1Id;
                        _customlist2 = _cardAdvanceFilterSettings.PersonalCustomListValue2Id;
                        _customlist3 = _cardAdvanceFilterSettings.PersonalCustomListValue3Id;
                        break;
                }
            }
        }

        /// <summary>
        /// The switch is keyed on the argument's CardSearchBy, but the ids are read from the
        /// _cardAdvanceFilterSettings field, not from the argument.
        /// </summary>
        private void SetCustomListCardAdvanceFilterSettings(ICardAdvanceFilterSettings cardAdvanceFilterSettings)
        {
            _customlist1 = null;
            _customlist2 = null;
            _customlist3 = null;
            switch (cardAdvanceFilterSettings.CardSearchBy)
            {
                case CardSearchType.Customer:
                    _customlist1 = _cardAdvanceFilterSettings.CustomerCustomListValue1Id;
                    _customlist2 = _cardAdvanceFilterSettings.CustomerCustomListValue2Id;
                    _customlist3 = _cardAdvanceFilterSettings.CustomerCustomListValue3Id;
                    break;
                case CardSearchType.Supplier:
                    _customlist1 = _cardAdvanceFilterSettings.SupplierCustomListValue1Id;
                    _customlist2 = _cardAdvanceFilterSettings.SupplierCustomListValue2Id;
                    _customlist3 = _cardAdvanceFilterSettings.SupplierCustomListValue3Id;
                    break;
                case CardSearchType.Employee:
                    _customlist1 = _cardAdvanceFilterSettings.EmployeeCustomListValue1Id;
                    _customlist2 = _cardAdvanceFilterSettings.EmployeeCustomListValue2Id;
                    _customlist3 = _cardAdvanceFilterSettings.EmployeeCustomListValue3Id;
                    break;
                case CardSearchType.Personal:
                    _customlist1 = _cardAdvanceFilterSettings.PersonalCustomListValue1Id;
                    _customlist2 = _cardAdvanceFilterSettings.PersonalCustomListValue2Id;
                    _customlist3 = _cardAdvanceFilterSettings.PersonalCustomListValue3Id;
                    break;
            }
        }

        public ICard GetCardDetails(int intCardId)
        {
            // Asks a fresh ICardService from the context for the card; IsCardExist treats a null
            // result as not found.
            ICard card = Context.CreateService<ICardService>().GetItemById(intCardId);
            return card;
        }

        /// <summary>
        /// Check if card exist on database
        /// </summary>
        public bool IsCardExist(int cardId)
        {
            var card = GetCardDetails(cardId);
            return card != null;
        }

        #endregion

        /// <summary>
        /// Each Where is deferred, and the lambdas read the settings and _customlist fields when
        /// the result is enumerated, not when this method runs. The card type, by contrast, is
        /// copied into a local here.
        /// </summary>
        internal IEnumerable<ICardSummary> PerformFiltering(IEnumerable<ICardSummary> list)
        {
            // _NONE stays when _filterType matches none of the four cases, and then no type filter
            // is applied.
            var typeOfCards = CardType._NONE; 
            switch (this._filterType)
            {
                case CardSearchType.Customer:
                    typeOfCards = CardType.Customer;
                    break;
                case CardSearchType.Supplier:
                    typeOfCards = CardType.Supplier;
                    break;
                case CardSearchType.Employee:
                    typeOfCards = CardType.Employee;
                    break;
                case CardSearchType.Personal:
                    typeOfCards = CardType.Personal;
                    break;
            }

            if (typeOfCards != CardType._NONE)
            {
                list = list.Where(x => x.Type == typeOfCards);
            }

            if (!string.IsNullOrEmpty(this._cardAdvanceFilterSettings.PostcodeFrom))
            {
                // A null postcode is compared as the empty string, which sorts before any
                // non-empty bound, so cards without a postcode fail this lower bound. The
                // comparison is string.CompareTo, which is culture-sensitive text ordering, not
                // numeric. Example: with From "2000", "2150" passes while "1999" and null fail.
                list = list.Where(x => x.PostalCode == null ? string.Empty.CompareTo(this._cardAdvanceFilterSettings.PostcodeFrom) >= 0 : x.PostalCode.CompareTo(this._cardAdvanceFilterSettings.PostcodeFrom) >= 0);
            }

            if (!string.IsNullOrEmpty(this._cardAdvanceFilterSettings.PostcodeTo))
            {
                // A null postcode, compared as empty, always passes this upper bound. Example:
                // with To "2999", "2500" and null pass and "3000" fails.
                list = list.Where(x => x.PostalCode == null ? string.Empty.CompareTo(this._cardAdvanceFilterSettings.PostcodeTo) <= 0 : x.PostalCode.CompareTo(this._cardAdvanceFilterSettings.PostcodeTo) <= 0);
            }

            if (this._cardAdvanceFilterSettings.LastContactBefore != null)
            {
                // Compares calendar days only, strictly before. A null LastContactedDate makes the
                // lifted comparison false, so cards never contacted are dropped.
                list = list.Where(x => x.LastContactedDate?.Date < this._cardAdvanceFilterSettings.LastContactBefore.Value.Date);
            }

            if (this._cardAdvanceFilterSettings.RecontactOnOrBefore != null)
            {
                // Unlike LastContactBefore, this compares the full values, time of day included,
                // and keeps dates equal to the bound.
                list = list.Where(x => x.NextContactDate <= this._cardAdvanceFilterSettings.RecontactOnOrBefore.Value);
            }

            if (!string.IsNullOrEmpty(this._cardAdvanceFilterSettings.Identifiers))
            {
                // Keeps a card only when one tag equals the whole Identifiers string exactly;
                // cards with null Tags are dropped.
                list = list.Where(x => x.Tags != null && x.Tags.Any(t => t == _cardAdvanceFilterSettings.Identifiers));
            }

            // The three custom-list filters read the per-type values copied into _customlist1..3.
            if (_customlist1 != null)
            {
                // Cards with no value in a filtered custom list are excluded, and so are cards
                // with a different value.
                list = list.Where(x => x.CustomList1.HasValue && x.CustomList1.Value == _customlist1.Value);
            }
            if (_customlist2 != null)
            {
                list = list.Where(x => x.CustomList2.HasValue && x.CustomList2.Value == _customlist2.Value);
            }
            if (_customlist3 != null)
            {
                list = list.Where(x => x.CustomList3.HasValue && x.CustomList3.Value == _customlist3.Value);
            }

            // The last filter - the Active status
            if (!_showInactive)
            {
                // Inside this branch _showInactive is false, so only active cards remain.
                list = list.Where(l => l.IsInactive == _showInactive);
            }
            // Sorting runs last, on whatever survived the filters, and is also deferred until
            // enumeration.
            return list.OrderBy(x => x.CardName);
        }
        /// <summary>
        /// Setting this only stores the flag; call RefreshGridWithActiveStatus to apply it to the
        /// grid.
        /// </summary>
        public bool ShowInactive
        {
            get
            {
                return _showInactive;
            }
            set
            {
                _showInactive = value;
            }
        }

        public void RefreshGridWithActiveStatus()
        {
            // Re-runs the container read and the whole filter chain with the current flags and
            // settings.
            DataList.ReloadItems(GetDataObjectList());
            return;
        }

        protected override IEnumerable<ICardSummary> GetDataObjectList()
        {
            var container = Context.GetContainerObject();
            if (container == null)
            {
                // With no container object there are no cards to filter, and null is returned
                // instead of an empty list.
                return null;
            }
            var cards = container.Cards;
            return PerformFiltering(cards);
        }

        public void SetAttachmentCounts()
        {
            // Attachment counts are fetched only for online files; otherwise HasAttachment is left
            // unchanged.
            if (!Context.IsOnlineFile)
            {
                return;
            }
            var uids = DataList.Select(a => a.BusinessObject.Uid.ToString()).ToList();
            if (uids.Count <= 0)
            {
                return;
            }
            Dictionary<string, int> counts = new Dictionary<string, int>();
            // Uids are sent in pages of the attachment page size. For example, a page size of 50
            // and 120 uids gives calls for 50, 50 and 20.
            for (var atOffset = 0; atOffset < uids.Count; atOffset += AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall)
            {
                var uidBatch = uids.Skip(atOffset).Take(AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall).ToList();
                var partialCounts = GetAttachmentCounts(uidBatch);
                // Union drops only identical key-value pairs; the same uid with two different
                // counts would make ToDictionary throw. Pages hold distinct uids unless DataList
                // repeats a card.
                counts = counts.Union(partialCounts).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            // Every listed uid must appear in the merged counts, because the dictionary indexer
            // throws KeyNotFoundException for a missing key.
            DataList.ForEach(a => { a.HasAttachment = counts[a.BusinessObject.Uid.ToString()] > 0; });
        }

        public void ToggleActiveStatus(UICardSummary uiCard)
        {
            if (uiCard != null)
            {
                // Reloads the stored card by id rather than trusting the row, flips IsVisible and
                // saves it. A null row does nothing, and a missing card throws HuxleyUIException.
                var card = CardService.GetItemById(uiCard.Id);
                if (card == null)
                    throw new HuxleyUIException(UIExceptionCode.MandatoryDataNotFound);
                card.IsVisible = !card.IsVisible;
                CardService.UpdateItem(card);
            }
        }

        /// <summary>
        /// Deletions go through the card service.
        /// </summary>
        protected override IDeletingService GetDeletingService()
        {
            return CardService;
        }

        private ICardService CardService
        {
            get
            {
                // Each read creates a new ICardService from the context, so repeated uses of this
                // property get separate instances.
                return base.Context.CreateService<ICardService>();
            }
        }

        #region MailMerge

        public void CreateMailMergeLetter(string selectedTemplateFile, UICardSummary selectedRecord)
        {
            IMailMergeProvider provider = OfficeAutomationFactory.CreateMailMergeProvider();
            var mailMergeJobSetting = provider.GetMailMergeJobSetting();

            // The merge goes to a brand-new printer document that is shown but not saved.
            mailMergeJobSetting.DestinationDocType = MailMergeDocType.Printer;
            mailMergeJobSetting.DestinationTargetType = MailMergeDestinationTarget.BrandNewDocument;
            mailMergeJobSetting.TemplateName = selectedTemplateFile;
            mailMergeJobSetting.ShowMergeDocument = true;
            mailMergeJobSetting.SaveMergeDocument = false;

            var mergeList = GetMergeListAsUIObject(selectedRecord).ToListWithCheck();
            ISuperannuationFund cardFund = null;
            // The default superannuation fund is looked up once, and only when at least one merge
            // row is an employee. A Global compliance region or an unset fund gives null, and then
            // no row is changed.
            if (mergeList.Any(x => x.Type == CardType.Employee))
            {
                cardFund = GetDefaultSuperannuationFund();
            }

            if (cardFund != null)
            {
                foreach (var mail in mergeList)
                {
                    if (mail.Type == CardType.Employee)
                        mail.SuperFund = cardFund;
                }
            }
            
            if (mergeList != null)
                provider.PerformMailMerge(mergeList, mailMergeJobSetting);
        }

        private IEnumerable<UICreatePersonalisedLettersMergeSummary> GetMergeListAsUIObject(UICardSummary selectedRecord)
        {
            // The merge summary service takes an array of ids; only the one selected card is sent.
            List<int> selectedRecords = new List<int>() {selectedRecord.Id};
            var mergeFields = ObjectService.GetPersonalisedLettersCardMergeSummary(selectedRecords.ToArray());
            return ConstructUIModelList<IPersonalisedLettersCardMergeSummary, UIObjectList<UICreatePersonalisedLettersMergeSummary, IPersonalisedLettersCardMergeSummary>, UICreatePersonalisedLettersMergeSummary>(mergeFields);

        }
        #endregion

        #region Card Address
        public IAddress CreateAddress(ICardAddress cardAddress)
        {
            var service = Context.CreateService<ICardService>();
            // A null service returns null before any copy. Note that the new address itself comes
            // from CardService, a separate instance.
            if (service == null)
                return null;

            var newAddress = CardService.GetNewAddress() as IAddress;
            // Copies every listed field from the card address into the newly created address
            // object.
            newAddress.Street = cardAddress.Street;
            newAddress.City = cardAddress.City;
            newAddress.State = cardAddress.State;
            newAddress.PostalCode = cardAddress.PostalCode;
            newAddress.Country = cardAddress.Country;
            newAddress.Phone01 = cardAddress.Phone01;
            newAddress.Phone02 = cardAddress.Phone02;
            newAddress.Phone03 = cardAddress.Phone03;
            newAddress.Fax = cardAddress.Fax;
            newAddress.Email = cardAddress.Email;
            newAddress.WebAddress = cardAddress.WebAddress;
            newAddress.Salutation = cardAddress.Salutation;
            newAddress.ContactName = cardAddress.ContactName;

            return newAddress;
        }

        public IAddress GetCardAddress(int cardId, int addressIndex)
        {
            // The card id and address index are passed through unchanged; null is returned when
            // that address is not found.
            var cardAddress = CardFileService.GetCardAddress(cardId, addressIndex);
            if (cardAddress != null)
            {
                return CreateAddress(cardAddress);
            }
            return null;
        }

        #endregion

        #region  Data load and address

        /// <summary>
        /// Launch web browser
        /// </summary>
        public void LaunchBrowser(string urlAddress)
        {
            Win32Wrapper.LaunchWebBrowser(urlAddress);
        }

        protected ISuperannuationFund GetDefaultSuperannuationFund()
        {
            // Global compliance region has no superannuation fund.
            if (Context.ProductProfile.ComplianceRegion == ComplianceRegion.Global)
                return null;

            var defaultSuperFundId = this.GetDefaultSuperannuationFundId();
            ISuperannuationFund defaultSuperFund = null;
            // An id of 0 means no default fund is set, so no lookup is made.
            if (defaultSuperFundId != 0)
                defaultSuperFund = Context.CreateService<ISuperannuationFundService>().GetItemById(defaultSuperFundId);

            return defaultSuperFund;
        }

        protected int GetDefaultSuperannuationFundId()
        {
            if (Context.ProductProfile.ComplianceRegion == ComplianceRegion.Global)
                return 0;

            var payrollSettings = Context.CreateService<IPayrollSettingsService>().GetPayrollSettings();
            // Missing payroll settings or a null default fund id both give 0, which
            // GetDefaultSuperannuationFund treats as none.
            return payrollSettings != null ? payrollSettings.DefaultSuperannuationFundId.GetValueOrDefault() : 0;
        }
        #endregion
        #region RowCellTooltip

        public string GetRowCellTooltip(string field, UICardSummary summary)
        {
            if (summary == null)
                return null;
            // The column name is compared with the IsCreditOnHold property name. Only that column
            // on an on-hold card gets a tooltip; every other case returns null.
            if (ObjectDescriber.GetName((UICardSummary c) => c.IsCreditOnHold) == field)
                if (summary.IsCreditOnHold)
                    return "On credit hold";
            return null;
        }

        #endregion

        #region card tab

        public bool UserHasAccessToAllCardsTab()
        {
            // Access needs all four entitlements to be something other than False, so any other
            // HasEntitlement value counts as allowed.
            return (Context.CurrentUser.HasEntitlement(SystemEntitlementId.AllCardsAccess) != HasEntitlement.False &&
                      Context.CurrentUser.HasEntitlement(SystemEntitlementId.AllCardMaintenance) != HasEntitlement.False &&
                      Context.CurrentUser.HasEntitlement(SystemEntitlementId.CardFileActions) != HasEntitlement.False &&
                      Context.CurrentUser.HasEntitlement(SystemEntitlementId.AllChangeCardFile) != HasEntitlement.False);
        }
        #endregion
        #region attachment
        public Dictionary<string, int> GetAttachmentCounts(List<string> cardUids)
        {
            // Keys are card uid strings, as built by SetAttachmentCounts, and values are
            // attachment counts.
            return Context.GetCount(cardUids);
        }
        #endregion
    }
}
