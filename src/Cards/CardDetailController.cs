/*
 * Drives the card detail screen for customer, supplier, employee and personal cards, working
 * through a card container that the context supplies. The container holds the card together with
 * its custom fields, image, payment history, payroll data and business rules, and after a record
 * is loaded or created those parts are injected into the UI record. The card type is read once
 * from the first entity parameter and cached. It then drives the access check, the tab index, the
 * default credit terms, the report choice and the banner contents. Changing the type resets the
 * container and copies the business object into a wrapper of the new type. At save time the
 * container being saved is filled from the DataRecord and from registers held on this controller,
 * and the Flare onboarding results are fetched on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Core;
using VALNEVIK.Huxley.Core.Utilities;
using VALNEVIK.Huxley.MsOffice.Integration;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Reports;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Command;
using VALNEVIK.Huxley.UI.Controllers.FacadeModel;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.Cards;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Win32;
using ReportTypes = VALNEVIK.Huxley.API.Enums.ReportTypes;
using static VALNEVIK.Huxley.UI.Controllers.Helpers.FlareHelper;

#pragma warning disable 108

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class CardDetailController :
        BaseControllerRootEntity<ICardService, ICard, UICardList, UICard>,
        ICardDetailController,
        ICardBannerInfoHandler
    {
        #region Private Method

        /// <summary>
        /// Backing field for CardTracker. A tracker passed to the constructor is kept here; when it
        /// is null, one is built on first use.
        /// </summary>
        private VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.Cards.ICardTelemetryTracker _cardTracker;

        /// <summary>
        /// Card tracker, uses telemetry tool to track card creation
        /// </summary>
        private ICardTelemetryTracker CardTracker
        {
            // The default tracker needs Context, so it is created on first access rather than in
            // the constructor. An injected tracker always takes precedence because the field is
            // already non-null.
            get => _cardTracker ?? (_cardTracker = new CardTelemetryTracker(
                Context,
                null));
        }

        /// <summary>
        /// Cache for StatesToDisplay, filled on the first read. Later reads return the same list
        /// instance.
        /// </summary>
        private List<string> _statesToDisplay;

        /// <summary>
        /// Maximum Number of addresses on a card
        /// </summary>
        private const int NumAddresses = 5;

        /// <summary>
        /// Cached card type. Unknown means it has not yet been resolved from EntInfo.Parameters.
        /// ChangeCardTypeTo overwrites it directly, so CurrentCardType reports the new type after a
        /// successful switch.
        /// </summary>
        private CardType _type = CardType.Unknown;

        /// <summary>
        /// Set by GetNewItem and cleared by OnAfterDataRecordCreated, so the new-card defaults are
        /// applied only once for each new item.
        /// </summary>
        private bool _isNewItem;

        /// <summary>
        /// Backing field for ShowReceivablesAnalysisWindowCommand. It is created on first read
        /// unless the setter has already supplied one.
        /// </summary>
        private IShowReceivablesAnalysisWindowCommand _showReceivablesAnalysisWindowCommand;

        /// <summary>
        /// Backing field for ShowPayableAnalysisWindowCommand, created lazily in the same way as
        /// the receivables command.
        /// </summary>
        private IShowPayableAnalysisWindowCommand _showPayableAnalysisWindowCommand;

        #endregion Private Method

        #region Constructor

        /// <summary>
        /// Passes a null tracker, so CardTracker falls back to building its own
        /// CardTelemetryTracker on first use.
        /// </summary>
        public CardDetailController() : this(null)
        {
        }

        public CardDetailController(ICardTelemetryTracker cardTracker)
        {
            TrackPropertyChanges = false;
            _cardTracker = cardTracker;
        }

        #endregion Constructor

        /// <summary>
        /// Hides the base Context with the card-specific interface. The cast throws if the base
        /// context is not an ICardDetailContext.
        /// </summary>
        public new ICardDetailContext Context => (ICardDetailContext)base.Context;

        #region Public properties

        public ICardContainer CardContainer { get; set; }

        /// <summary>
        /// Null until GetDataObject, GetNewItem or ChangeCardTypeTo has assigned a container.
        /// </summary>
        public ICardPaymentHistory PaymentHistory => CardContainer != null
            ? CardContainer.CardPaymentHistory
            : null;

        public List<string> ValidCountryNames => CountryResourceHelper.ValidCountryNames;

        /// <summary>
        /// The state list comes from the resource helper only once; the cached reference is
        /// returned from then on.
        /// </summary>
        public List<string> StatesToDisplay { get => _statesToDisplay ?? (_statesToDisplay = StatesOfAustraliaResourceHelper.ValidStatesOfAustralia); }

        /// <summary>
        /// True only for the AU compliance region; ComplianceRegionNonAU is its exact negation.
        /// </summary>
        public bool IsComplianceRegionAU => ComplianceRegion == ComplianceRegion.AU;

        public bool ComplianceRegionNonAU => ComplianceRegion != ComplianceRegion.AU;

        /// <summary>
        /// Checks existence by Id through the object service, so uiCard must not be null.
        /// </summary>
        public bool IsCardExist(UICard uiCard) => ObjectService.ItemExists(uiCard.Id);

        public CardType CurrentCardType
        {
            // The type is resolved only while it is still Unknown and only when the first
            // parameter is a CardType. For example, Parameters {CardType.Employee, "Smith"} gives
            // Employee. Parameters whose first item is not a CardType leave it Unknown, and the
            // lookup is repeated on each read.
            get
            {
                if (_type == CardType.Unknown && EntInfo.Parameters != null && EntInfo.Parameters.Any() && EntInfo.Parameters[0] is CardType)
                    _type = (CardType)EntInfo.Parameters[0];

                return _type;
            }
        }

        #endregion


        /// <summary>
        /// Each known card type maps to its own "even if restricted" entitlement. For Unknown, the
        /// method returns true if the user holds any of the four at a level other than No, and
        /// AccessLevel is left unchanged. For a known type, AccessLevel records the single matching
        /// level. A type missing from the dictionary would throw KeyNotFoundException.
        /// </summary>
        public bool UserHasRequiredAccessLevelToCard()
        {
            var requiredAccessLevelForCardTypes = new Dictionary<CardType, SystemEntitlementId>
            {
                { CardType.Customer, SystemEntitlementId.AccessCustomerCardsEvenIfRestricted },
                { CardType.Supplier, SystemEntitlementId.AccessSupplierCardsEvenIfRestricted },
                { CardType.Employee, SystemEntitlementId.AccessEmployeeCardsEvenIfRestricted },
                { CardType.Personal, SystemEntitlementId.AccessPersonalCardsEvenIfRestricted }
            };

            if (CurrentCardType == CardType.Unknown)
                return requiredAccessLevelForCardTypes.Values.Any(v => Context.CurrentUser.HasEntitlement(v) != HasEntitlement.No);

            // AccessLevel is stored so that the view can tell a partial grant from a full one, not
            // only whether access is allowed.
            AccessLevel = Context.CurrentUser.HasEntitlement(requiredAccessLevelForCardTypes[CurrentCardType]);
            return AccessLevel != HasEntitlement.No;
        }

        /// <summary>
        /// Keeps its default value until UserHasRequiredAccessLevelToCard has been called with a
        /// known card type.
        /// </summary>
        public HasEntitlement AccessLevel { get; private set; }

        // This mapping is keyed on the Cardtype; the value gives the tab index on
        // the Card File screen that corresponds to the tabs that should be released on 
        // that screen, as a function of the CardType; if the mapping changes, then the 
        // implementation of CardFileView.ActivateEdit and CardFileView.DeactivateEdit
        // MUST also change
        private static readonly Dictionary<CardType, int> CardTypeTabMapping =
            new Dictionary<CardType, int>
                {
                    {CardType.Unknown, 0},
                    {CardType.Customer, 1},
                    {CardType.Supplier, 2},
                    {CardType.Employee, 3},
                    {CardType.Personal, 4}
                };

        /// <summary>
        /// Translates the current type into a Card File tab index; for example, Supplier gives 2
        /// and an unresolved type gives 0.
        /// </summary>
        public int CardTypeMapping => CardTypeTabMapping[CurrentCardType];

        /// <summary>
        /// Loads an existing card by asking the context for the container matching the current type
        /// and the converted EntInfo.Id. The container is kept in CardContainer for the later
        /// injection and save steps. A container without a card raises a UI error instead of
        /// returning null.
        /// </summary>
        public override ICard GetDataObject()
        {
            var cardType = CurrentCardType;
            CardContainer = Context.GetContainerObjectByType(cardType, Convert.ToInt32(EntInfo.Id));

            if (CardContainer.Card == null)
            {
                throw new VALNEVIK.Huxley.UI.Framework.Exception.HuxleyUIException(UIExceptionCode.UIError);
            }
            return CardContainer.Card;
        }

        /// <summary>
        /// The flag tells OnAfterDataRecordCreated to apply type-specific defaults; the new
        /// container is kept for injection and save.
        /// </summary>
        public override ICard GetNewItem()
        {
            _isNewItem = true;
            var cardType = CurrentCardType;
            CardContainer = Context.GetNewContainerObject(cardType);

            return CardContainer.Card;
        }

        /// <summary>
        /// Copies the company's customer preferences onto a customer: the five credit-term values,
        /// price level, tax codes, freight tax code and credit limit, plus the invoice layout taken
        /// from company settings. It assumes CompanyPreferences is a UICompanyPreferences.
        /// </summary>
        internal void SetCustomerDefaultTerms(UICustomer customer)
        {
            var preference = CompanyPreferences as UICompanyPreferences;

            customer.SellingDetails.CreditTerms.ChargeForLatePayment = preference.CustomerCreditTerms.ChargeForLatePayment;
            customer.SellingDetails.CreditTerms.DiscountForEarlyPayment = preference.CustomerCreditTerms.DiscountForEarlyPayment;
            customer.SellingDetails.CreditTerms.NumberOfDaysForBalanceDue = preference.CustomerCreditTerms.NumberOfDaysForBalanceDue;
            customer.SellingDetails.CreditTerms.NumberOfDaysForDiscount = preference.CustomerCreditTerms.NumberOfDaysForDiscount;
            customer.SellingDetails.CreditTerms.PaymentType = preference.CustomerCreditTerms.PaymentType;
            // A missing default price level is stored as 0. SetDefaultCustomerSellingDetails later
            // turns 0 back into null on the business object.
            customer.SellingDetails.PriceLevelId = preference.DefaultCustomerPriceLevelId ?? 0;
            customer.SellingDetails.TaxCodeId = preference.DefaultCustomerTaxStatusTaxCodeId;
            customer.SellingDetails.UseCustomerTaxCode = preference.CustomerUseCardTaxCode;
            customer.SellingDetails.FreightTaxCodeId = preference.DefaultCustomerFreightTaxCodeId;
            customer.SellingDetails.CreditLimit = preference.DefaultCreditLimitCustomer;
            // The numeric layout setting from CompanySettings is cast straight to the invoice
            // layout enum.
            customer.SellingDetails.InvoiceLayout = (InvoiceLayoutType)CompanySettings.DefaultSaleLayout;
        }

        /// <summary>
        /// Supplier counterpart of SetCustomerDefaultTerms. It fills the buying details from the
        /// supplier preferences and uses the default purchase layout instead of the sale layout.
        /// </summary>
        internal void SetSupplierDefaultTerms(UISupplier supplier)
        {
            var preference = CompanyPreferences as UICompanyPreferences;

            supplier.BuyingDetails.CreditTerms.ChargeForLatePayment = preference.SupplierCreditTerms.ChargeForLatePayment;
            supplier.BuyingDetails.CreditTerms.DiscountForEarlyPayment = preference.SupplierCreditTerms.DiscountForEarlyPayment;
            supplier.BuyingDetails.CreditTerms.NumberOfDaysForBalanceDue = preference.SupplierCreditTerms.NumberOfDaysForBalanceDue;
            supplier.BuyingDetails.CreditTerms.NumberOfDaysForDiscount = preference.SupplierCreditTerms.NumberOfDaysForDiscount;
            supplier.BuyingDetails.CreditTerms.PaymentType = preference.SupplierCreditTerms.PaymentType;
            supplier.BuyingDetails.TaxCodeId = preference.DefaultSupplierTaxStatusTaxCodeId;
            supplier.BuyingDetails.UseSupplierTaxCode = preference.VendorUseCardTaxCode;
            supplier.BuyingDetails.FreightTaxCodeId = preference.DefaultSupplierFreightTaxCodeId;
            supplier.BuyingDetails.CreditLimit = preference.DefaultCreditLimitSupplier;
            supplier.BuyingDetails.PurchaseLayout = (PurchaseLayoutType)CompanySettings.DefaultPurchaseLayout;
        }

        /// <summary>
        /// After an existing record loads, the container parts are pushed into the UI record. The
        /// payroll details rules and superannuation fund rules are then converted and registered on
        /// the context, after the base handler has run.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UICard dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            if (CardContainer != null)
            {
                dataRecord.InjectCustomFields(CardContainer.CustomFields);
                dataRecord.InjectCustomLists(CardContainer.CustomLists);
                dataRecord.InjectCustomListValues(CardContainer.CustomListValues);
                dataRecord.InjectCardImage(CardContainer.CardImage);
                dataRecord.InjectPaymentHistory(CardContainer.CardPaymentHistory);

                // The rules we get are still business layer rules, so we convert them here.
                // This is done on the UI rather than through a UIRulesList injected into the ListView
                // because we need this on a conditional basis
                Context.SetObjectRules(typeof(UIEmployeePayrollDetails), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UIEmployeePayrollDetails), CardContainer.EmployeePayrollDetailsRules));
                Context.SetObjectRules(typeof(UISuperannuationFund), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UISuperannuationFund), CardContainer.SuperannuationFundRules));
            }
        }

        /// <summary>
        /// Applies new-card setup only when GetNewItem created the record, then injects container
        /// data on every call. Employee and personal cards start as Individual and other types
        /// start as None. Customers and suppliers get default terms applied to a wrapper built over
        /// the record's business object.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICard dataRecord)
        {
            if (_isNewItem)
            {
                _isNewItem = false;

                switch (dataRecord.Type)
                {
                    case CardType.Customer:
                        dataRecord.DesignationType = Designation.None;
                        SetCustomerDefaultTerms(new UICustomer(dataRecord.BusinessObject as ICustomer));
                        break;
                    case CardType.Supplier:
                        dataRecord.DesignationType = Designation.None;
                        SetSupplierDefaultTerms(new UISupplier(dataRecord.BusinessObject as ISupplier));
                        break;
                    case CardType.Employee:
                        dataRecord.DesignationType = Designation.Individual;
                        break;
                    case CardType.Personal:
                        dataRecord.DesignationType = Designation.Individual;
                        break;
                    default:
                        dataRecord.DesignationType = Designation.None;
                        break;
                }

                // The designation set just above decides where the supplied name goes, so the
                // switch must run first. Only a second parameter that is a non-empty string is
                // used, and only when exactly two parameters are present.
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() == 2)
                    {
                        var newCardId = EntInfo.Parameters[1] as string;
                        if (!string.IsNullOrEmpty(newCardId))
                        {
                            // Example: Parameters {Customer, "ACME"} with SearchCustomersById
                            // false and designation None puts "ACME" into CompanyName. With
                            // SearchCustomersById true it becomes the CardID instead.
                            if (UserPreferences.SearchCustomersById)
                            {
                                dataRecord.CardID = newCardId;
                            }
                            else
                            {
                                if (dataRecord.DesignationType == Designation.Individual)
                                {
                                    dataRecord.LastName = newCardId;
                                }
                                else
                                {
                                    dataRecord.CompanyName = newCardId;
                                }
                            }
                        }
                    }
                }

                // The same EntityInfo is passed on; PrefillEmployeeDetails acts only in
                // NewFromOther mode when the second parameter yields onboarding details.
                PrefillEmployeeDetails(EntInfo);
            }

            // Unlike OnAfterDataRecordLoaded, custom list values are not injected here and no
            // rules are converted.
            if (CardContainer != null)
            {
                dataRecord.InjectCustomFields(CardContainer.CustomFields);
                dataRecord.InjectCustomLists(CardContainer.CustomLists);
                dataRecord.InjectCardImage(CardContainer.CardImage);
                dataRecord.InjectPaymentHistory(CardContainer.CardPaymentHistory);

                if (dataRecord.IsNew)
                {
                    // Only records not yet saved receive the container's new address business
                    // object, placed at index 1.
                    dataRecord.InjectNewAddressBO(1, CardContainer.NewAddress);
                }
            }
        }

        /// <summary>
        /// Copies self-onboarding details into the current DataRecord. The first name goes to
        /// Name2, the family name to LastName, and email and mobile to the address. Employee cards
        /// also get the payslip email and delivery option and the employment basis and category. It
        /// is called both during creation and from ShowFlareSelfOnboardingForm with a freshly built
        /// EntityInfo.
        /// </summary>
        public void PrefillEmployeeDetails(EntityInfo entityInfo)
        {
            if (entityInfo.Mode == EditMode.NewFromOther && entityInfo.Parameters != null && entityInfo.Parameters.Count() == 2)
            {
                var employeeDetails = entityInfo.GetParameter<IEmployeeSelfOnboardingDetails>(1);

                if (employeeDetails != null)
                {
                    var card = DataRecord;
                    card.Name2 = employeeDetails.FirstName;
                    card.LastName = employeeDetails.FamilyName;
                    card.Address.Email = employeeDetails.EmailAddress;
                    card.Address.Phone01 = employeeDetails.MobilePhone;

                    if (DataRecord is UIEmployee employee)
                    {
                        employee.PayrollDetails.PaySlipEmail = employeeDetails.EmailAddress;
                        employee.PayrollDetails.PaySlipDelivery = PaySlipDeliveryOptions.VALNEVIKConnectCustomerPortal;
                        employee.PayrollDetails.StpEmploymentBasis = employeeDetails.EmploymentBasis;
                        employee.PayrollDetails.EmploymentCategory = employeeDetails.EmploymentCategory;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the card to another type. It resets the context container, takes a new
        /// container for the target type, copies the current business object into that type through
        /// ObjectService, wraps it, and injects it as the new DataRecord. It returns false when the
        /// copy yields null, when the type is Unknown, or when any exception occurs, since
        /// exceptions are swallowed. A false result does not undo the container reset.
        /// </summary>
        public bool ChangeCardTypeTo(CardType type)
        {
            try
            {
                // The selected address index is captured before the record is replaced and
                // restored on the new wrapper after injection.
                var startingIndex = DataRecord.AddressIndex;
                Context.ResetContainer();

                switch (type)
                {
                    case CardType.Customer:
                        CardContainer = Context.GetNewContainerObject(CardType.Customer);

                        var customer = ObjectService.CopyToCustomer(DataRecord.BusinessObject);
                        if (customer != null)
                        {
                            var uiCardCustomerType = new UICustomer(customer);
                            SetCustomerDefaultTerms(uiCardCustomerType);
                            // Defaults are applied before injection. _type is updated afterwards
                            // so that CurrentCardType and CardTypeMapping follow the new type.
                            InvokeInjectDataRecord(uiCardCustomerType);
                            _type = type;
                            uiCardCustomerType.AddressIndex = startingIndex;
                            return true;
                        }
                        break;
                    case CardType.Supplier:
                        CardContainer = Context.GetNewContainerObject(CardType.Supplier);
                        var supplier = ObjectService.CopyToSupplier(DataRecord.BusinessObject);
                        if (supplier != null)
                        {
                            var uiCardCustomerType = new UISupplier(supplier);
                            SetSupplierDefaultTerms(uiCardCustomerType);
                            InvokeInjectDataRecord(uiCardCustomerType);
                            _type = type;
                            uiCardCustomerType.AddressIndex = startingIndex;
                            return true;
                        }
                        break;

                    case CardType.Employee:
                        CardContainer = Context.GetNewContainerObject(CardType.Employee);
                        var employee = ObjectService.CopyToEmployee(DataRecord.BusinessObject);
                        if (employee != null)
                        {
                            var uiCardCustomerType = new UIEmployee(employee);
                            InvokeInjectDataRecord(uiCardCustomerType);
                            _type = type;
                            // Only an employee copy that has not been saved yet is forced to
                            // Individual; existing records keep their designation.
                            if (uiCardCustomerType.IsNew)
                            {
                                uiCardCustomerType.IsIndividual = true;
                            }
                            uiCardCustomerType.AddressIndex = startingIndex;
                            return true;
                        }
                        break;

                    case CardType.Personal:
                        CardContainer = Context.GetNewContainerObject(CardType.Personal);
                        var personal = ObjectService.CopyToPersonal(DataRecord.BusinessObject);
                        if (personal != null)
                        {
                            var uiCardCustomerType = new UIPersonal(personal);
                            InvokeInjectDataRecord(uiCardCustomerType);
                            _type = type;
                            uiCardCustomerType.AddressIndex = startingIndex;
                            return true;
                        }
                        break;
                    // Unknown and any other type still receive a fresh Customer container, but
                    // nothing is copied, so the method returns false.
                    default:
                        CardContainer = Context.GetNewContainerObject(CardType.Customer);
                        break;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Builds localised display names for every CardType value except Unknown, keeping the enum
        /// order of GetEnumLocalisedTextList.
        /// </summary>
        public List<KeyValuePair<CardType, string>> GetLocalisedCardTypesList()
        {
            var localisedSecurityDescriptionsList = new List<KeyValuePair<CardType, string>>();
            var enumList = typeof(CardType).GetEnumLocalisedTextList();
            foreach (var item in enumList)
            {
                if ((CardType)item.Key != CardType.Unknown)
                {
                    localisedSecurityDescriptionsList.Add(new KeyValuePair<CardType, string>((CardType)item.Key, item.Value));
                }
            }
            return localisedSecurityDescriptionsList;
        }

        /// <summary>
        /// Builds the title text: the card name, then the on-hold text for customers on hold, then
        /// the card ID, each separated by five spaces. For example, a card named "Acme" with ID
        /// "C01" that is not on hold gives "Acme     C01". It returns an empty string when no
        /// record is loaded.
        /// </summary>
        public string GetCardNumberAndDescriptionText()
        {
            if (IsDataRecordLoaded)
            {
                UICustomer customer = null;
                if (DataRecord.Type == CardType.Customer)
                {
                    customer = new UICustomer(DataRecord.BusinessObject as ICustomer);
                    // The customer wrapper is prepared with SetupUIModel before its selling
                    // details are read.
                    SetupUIModel(customer);
                }

                if (customer != null && customer.SellingDetails.IsOnHold)
                {
                    return DataRecord.CardName + "     " + Languages.CardDetail_CreditOnHold_IsOnHoldText + "     " + DataRecord.CardID;
                }

                return DataRecord.CardName + "     " + DataRecord.CardID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the hold flag straight from the business object without building a wrapper;
        /// non-customers and unloaded records give false.
        /// </summary>
        public bool IsOnHold()
        {
            if (IsDataRecordLoaded && DataRecord.Type == CardType.Customer)
            {
                var customer = DataRecord.BusinessObject as ICustomer;
                if (customer != null)
                {
                    return customer.SellingDetails.IsOnHold;
                }
            }
            return false;
        }

        /// <summary>
        /// Produces NumAddresses labels numbered from 1, such as "&lt;Address_Item&gt; 1" through
        /// "&lt;Address_Item&gt; 5". For customers the bill-to and ship-to texts are appended
        /// directly to the first two labels, with no separator added here.
        /// </summary>
        public string[] GetAddressLocationList()
        {
            string[] retList = new string[NumAddresses];
            var addressItemText = Languages.Address_Item;
            for (int i = 0; i < NumAddresses; i++)
            {
                retList[i] = $"{addressItemText} {i + 1}";                
            }

            if (DataRecord.Type == CardType.Customer)
            {
                retList[0] = retList[0] + Languages.Address_Bill_To;
                retList[1] = retList[1] + Languages.Address_Ship_To;
            }

            return retList;
        }

        /// <summary>
        /// Lists every Designation value with text localised for the current ProductProfile.
        /// </summary>
        public List<KeyValuePair<Designation, string>> GetDesignationList()
        {
            var returnList = new List<KeyValuePair<Designation, string>>();
            foreach (Designation item in Enum.GetValues(typeof(Designation)))
            {
                returnList.Add(new KeyValuePair<Designation, string>(item, item.GetLocalisedText(ProductProfile)));
            }
            return returnList;
        }

        /// <summary>
        /// Resolves each tag id on the card through the tag service, one lookup per id, and joins
        /// the names in sorted order with no separator. For example, tags named "B" and "A" give
        /// "AB".
        /// </summary>
        public string GetIdentifierStringByCard(UICard card)
        {
            var tagsList = new List<string>();
            var tagService = Context.CreateService<ITagService>();

            foreach (var idOfTag in card.Tags)
            {
                var tag = tagService.GetItemById(idOfTag);
                tagsList.Add(tag.Name);
            }

            string filtersString = "";
            foreach (var item in tagsList.OrderBy(a => a))
            {
                filtersString += item;
            }

            return filtersString;
        }

        /// <summary>
        /// Setting the identifier string will set the chips of the tag.
        /// </summary>
        /// <param name="identifierString"></param>
        public string SetIdentiferStringForCard(UICard card, string identifierString)
        {
            // The card's tags are always cleared first; an empty string leaves the card with no
            // tags.
            var tagService = Context.CreateService<ITagService>();

            // The widget control does not update the databound object automatically, (except if you call its ClearAllFilters() function)
            // Therefore, we need to update it manually. The widget control holds the original chips string, but doesn't break it down into read-only tags.
            // Although the underlying bus object holds within it a list of id's belonging to the tags.
            if (identifierString == "")
            {
                // If we have an empty string, then erase everything chars on the card so far
                card.Tags.Clear();
            }
            else
            {
                card.Tags.Clear();

                // If no, then first get every single system tag available.
                var systemTags = tagService.GetAllItems().Where(a => a.IsSystem);

                // Then for each of the first chars of the string passed in:
                foreach (char tagChar in identifierString.ToCharArray())
                {
                    // Each character is upper-cased and matched against system tag names;
                    // characters with no matching tag are ignored. For example, "bAx" with system
                    // tags "A" and "B" adds both ids once each, and the method returns "AB".
                    string itemChar = tagChar.ToString().ToUpper();
                    var tagItem = systemTags.FirstOrDefault(a => a.Name == itemChar);

                    if (tagItem != null && (!card.Tags.Contains(tagItem.Id)))
                    {
                        card.Tags.Add(tagItem.Id);
                    }


                }
            }

            // The string is rebuilt from the stored tag ids, so the caller gets the normalised,
            // sorted form rather than the input.
            return GetIdentifierStringByCard(card);
        }


        /// <summary>
        /// The address is handed unchanged to the Win32 wrapper.
        /// </summary>
        public void LaunchBrowser(string urlAddress)
        {
            Win32Wrapper.LaunchWebBrowser(urlAddress);
        }

        /// <summary>
        /// Replacing the image goes through the record's image setter, which
        /// SetContainerWithObjectsToProcess relies on through HasLoadedImage.
        /// </summary>
        public void SetCardImage(Image image)
        {
            DataRecord.CardImage = image;
        }

        /// <summary>
        /// Setting null marks the image for removal; at save time an image wrapper with a null
        /// Image sets RemoveCardImage.
        /// </summary>
        public void RemoveCardImage()
        {
            DataRecord.CardImage = null;
        }

        /// <summary>
        /// Gets the template file exclusion list which should not be displayed in the list of mail merge templates.
        /// </summary>
        /// <returns>A list of all template names to exclude from the UI mail merge process.</returns>
        public IEnumerable<string> GetMailMergeTemplateExcludeList()
        {
            // The list holds exactly one entry, the template name taken from the mail merge
            // settings.
            var excludeList = new List<string>();
            
            excludeList.Add(MailMergeSetting.Default.SuperchoiceFormTemplate);
            return excludeList;
        }

        /// <summary>
        /// Creates the mail merge letter.
        /// </summary>
        /// <param name="selectedTemplateFile">The selected template file.</param>
        /// <param name="selectedRecord">The selected record.</param>
        public void CreateMailMergeLetter(string selectedTemplateFile, UICard selectedRecord)
        {
            // Runs a Word mail merge for the selected card. The result is shown in a window and
            // not saved. The merge rows come from the presentation service, and employee rows are
            // given the default superannuation fund before the merge runs.
            var mmp = OfficeAutomationFactory.CreateMailMergeProvider();

            //setup mail merge configuration
            var setting = mmp.GetMailMergeJobSetting();
            setting.DestinationDocType = MailMergeDocType.Word;
            setting.DestinationTargetType = MailMergeDestinationTarget.Window;
            setting.TemplateName = selectedTemplateFile;
            setting.ShowMergeDocument = true;
            setting.SaveMergeDocument = false;

            var list = GetMergeListAsUIObject(selectedRecord);
            // The fund is looked up only when at least one row is an employee. It stays null for
            // NZ files or when no default fund id is set, and then no row is changed.
            ISuperannuationFund superFund = null;
            if (list.Any(x => x.Type == CardType.Employee))
            {
                superFund = GetDefaultSuperannuationFund();
            }

            if (superFund != null)
            {
                foreach (var u in list)
                {
                    if (u.Type == CardType.Employee)
                    {
                        u.SuperFund = superFund;
                    }
                }
            }

            if (list != null)
            {
                mmp.PerformMailMerge(list.Cast<IMailMergeData>(), setting);
            }
        }

        /// <summary>
        /// Requests the merge summary for a one-element id array and wraps the results in UI merge
        /// summary objects.
        /// </summary>
        private IEnumerable<UICreatePersonalisedLettersMergeSummary> GetMergeListAsUIObject(UICard selectedRecord)
        {
            var selectedCardIds = new List<int>();
            selectedCardIds.Add(selectedRecord.Id);

            IEnumerable<IPersonalisedLettersCardMergeSummary> mergeList = CardService.GetPersonalisedLettersCardMergeSummary(selectedCardIds.ToArray());
            return ConstructUIModelList<IPersonalisedLettersCardMergeSummary, UIObjectList<UICreatePersonalisedLettersMergeSummary, IPersonalisedLettersCardMergeSummary>, UICreatePersonalisedLettersMergeSummary>(mergeList);

        }

        /// <summary>
        /// The presentation service is created on first use and cached in _cardService.
        /// </summary>
        private IPresentationCardFileService CardService => _cardService ?? (_cardService = Context.CreateService<IPresentationCardFileService>());

        /// <summary>
        /// Returns null for NZ or when the default fund id is 0; otherwise it fetches the fund by
        /// that id.
        /// </summary>
        protected ISuperannuationFund GetDefaultSuperannuationFund()
        {
            // we don't really have a concept of super for other compliance regions
            if (Context.ProductProfile.ComplianceRegion == ComplianceRegion.NZ)
            {
                return null;
            }

            var defaultFund = GetDefaultSuperannuationFundId();
            ISuperannuationFund superFund = null;
            if (defaultFund != 0)
            {
                superFund = Context.CreateService<ISuperannuationFundService>().GetItemById(defaultFund);
            }
            return superFund;
        }

        /// <summary>
        /// 0 stands for "no default fund". A null settings object or a null
        /// DefaultSuperannuationFundId also gives 0.
        /// </summary>
        protected int GetDefaultSuperannuationFundId()
        {
            // we don't really have a concept of super for other compliance regions
            if (Context.ProductProfile.ComplianceRegion == ComplianceRegion.NZ)
            {
                return 0;
            }

            var payrollSettings = Context.CreateService<IPayrollSettingsService>().GetPayrollSettings();
            return (payrollSettings != null) ? payrollSettings.DefaultSuperannuationFundId ?? 0 : 0;
        }

        /// <summary>
        /// Inherited from BaseController, which is needed in order to defer working with CardContainer until the dispatcher is idle. See
        /// BaseController.InvokeQueriedSave() for details.  If new objects need to be be included in the container before it is saved, this
        /// method should be overridden by child controllers and they will need to set those objects into the CardContainer themselves.  Be careful
        /// doing this because the container would only need to be updated when one of these controllers is saved and does not have a DataRecord assigned.
        /// </summary>
        /// <param name="container">The container that will be saved</param>
        /// <param name="results">A list of validation results</param>
        /// <remarks>
        /// This is done this way because quering the data in the UI-MV prior to saving was causing pulse transactions and saved cards
        /// were getting placed into the respective drilldownreports even if the drilldownreports tab was never opened before the save
        /// </remarks>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // The container is filled only when it is a card container, it does not already hold a
            // card, and the record can be saved. Each failed condition returns early and leaves
            // the container as it is.
            base.SetContainerWithObjectsToProcess(container, results);

            var containerCard = container as ICardContainer;
            if (containerCard == null)
            {
                return;
            }

            // A card that is already present means the container was filled elsewhere, so none of
            // the fields below are overwritten.
            if (containerCard.Card != null)
            {
                return;
            }

            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            containerCard.Card = DataRecord.BusinessObject;
            if (CardRegisters != null)
            {
                // ToList takes a snapshot of the registers at save time rather than keeping the
                // enumerable.
                containerCard.CardRegisters = CardRegisters.ToList();
            }

            containerCard.PayrollSettings = PayrollSettings;

            // The bool HasLoadedImage gets set to true in the UICardImage Setter. We need this check because the UICardImage's setter that computes the HasLoadedImage
            // bool is not called when the UICard is created from the backing BO.
            containerCard.CardImage = DataRecord.HasLoadedImage ? DataRecord.uiCardImage.BusinessObject : null;
            // Example: an image wrapper was loaded and the user then removed the picture.
            // CardImage is non-null while its Image is null, so RemoveCardImage becomes true.
            containerCard.RemoveCardImage = (containerCard.CardImage != null) && (containerCard.CardImage.Image == null);

            containerCard.EmployeePayrollDetails = EmployeePayrollDetails;
            // Falls back to false when no container is loaded.
            containerCard.ShouldResetPayHistory = CardContainer?.ShouldResetPayHistory ?? false;

            if (EmployeePayrollCategoryRegistersList != null)
            {
                // Each register is paired with its TotalRegistersAmount, computed at save time.
                containerCard.EmployeePayrollCategoryRegistersList = EmployeePayrollCategoryRegistersList.Select(e => new KeyValuePair<IEmployeePayrollCategoryRegisters, decimal>(e.BusinessObject, e.TotalRegistersAmount())).ToList();
            }

            // A summary already on the container being saved is kept; otherwise the loaded
            // container's summary is used.
            containerCard.CurrentPayrollYearEntitlementsWithAccrualsSummary =
                containerCard.CurrentPayrollYearEntitlementsWithAccrualsSummary
                ?? CardContainer.CurrentPayrollYearEntitlementsWithAccrualsSummary;

            // Validation results from the record itself are appended to the caller's results list.
            if (DataRecord is IUIValidatableLocal validatableLocal)
            {
                results.AddRange(validatableLocal.ValidationResultsLocal());
            }
        }


        #region Payroll

        /// <summary>
        /// Backing field for the lazily created CardService.
        /// </summary>
        IPresentationCardFileService _cardService = null;

        /// <summary>
        /// A collection of employee pay category register objects from the card container
        /// </summary>
        public IEnumerable<IEmployeePayrollCategoryRegisters>
            EmployeePayrollCategoryRegisters => CardContainer?.EmployeePayrollCategoryRegisters;

        /// <summary>
        /// Set through SetCardRegisters; at save time a null value leaves the container's registers
        /// untouched.
        /// </summary>
        public IEnumerable<ICardRegister> CardRegisters { get; set; }

        public IEmployeePayrollDetails EmployeePayrollDetails => CardContainer?.EmployeePayrollDetails;
        public IPayrollSettings PayrollSettings => CardContainer?.PayrollSettings;
        /// <summary>
        /// Set through InvokeInjectEmployeePayrollCategoryRegistersList; null means no payroll
        /// category registers are written to the container on save.
        /// </summary>
        public IEnumerable<UIEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegistersList { get; set; }


        public void InvokeInjectEmployeePayrollCategoryRegistersList(IEnumerable<UIEmployeePayrollCategoryRegisters> employeePayrollCategoryRegistersList)
        {
            EmployeePayrollCategoryRegistersList = employeePayrollCategoryRegistersList;
        }


        #endregion

        /// <summary>
        /// Runs the analysis report for the current card, passing its id under the "Cards"
        /// parameter. Customers, suppliers and employees each map to their own report. For any
        /// other type reportType stays None, and that value is still tracked and passed to the
        /// factory.
        /// </summary>
        public void PrintAnalyseSales(IReportsFactory reportsFactory)
        {
            IRFDataParameterCollection parameters = new RFDataParameterCollection
                                                        { { "Cards", new List<int> { DataRecord.Id } } };

            var reportType = ReportTypes.None;

            switch (DataRecord.Type)
            {
                case CardType.Customer:
                    reportType = VALNEVIK.Huxley.API.Enums.ReportTypes.AnalyseSalesDesignCard;
                    break;
                case CardType.Supplier:
                    reportType = VALNEVIK.Huxley.API.Enums.ReportTypes.AnalysePurchasesDesignCard;
                    break;
                case CardType.Employee:
                    reportType = VALNEVIK.Huxley.API.Enums.ReportTypes.AnalyseEmployeeDesignCard;
                    break;
            }

            ReportTracker.Track(reportType.ToString(), ReportInvokeAction.Run.ToString());

            reportsFactory.RunReport(reportType, parameters);

        }

        /// <summary>
        /// Opens the receivables analysis for customers or the payables analysis for suppliers,
        /// passing the card id. It does nothing in NewFromOther mode or for other card types, and
        /// the banner uses it as its drill-down action.
        /// </summary>
        public void LaunchAgedAnalysis()
        {
            // AR-44832 Hybrid - in new mode, don't launch aged analysis
            if (EntInfo.Mode == EditMode.NewFromOther)
            {
                return;
            }

            if (DataRecord.Type == CardType.Customer)
            {
                ShowReceivablesAnalysisWindowCommand.Execute(DataRecord.Id);
            }

            if (DataRecord.Type == CardType.Supplier)
            {
                ShowPayableAnalysisWindowCommand.Execute(DataRecord.Id);
            }
        }

        /// <summary>
        /// Built on first read with the current Presenter and Context; the setter replaces it.
        /// </summary>
        public IShowReceivablesAnalysisWindowCommand ShowReceivablesAnalysisWindowCommand
        {
            get { return _showReceivablesAnalysisWindowCommand ?? (_showReceivablesAnalysisWindowCommand = new ShowReceivablesAnalysisWindowCommand(Presenter, Context)); }
            set { _showReceivablesAnalysisWindowCommand = value; }
        }

        public IShowPayableAnalysisWindowCommand ShowPayableAnalysisWindowCommand
        {
            get { return _showPayableAnalysisWindowCommand ?? (_showPayableAnalysisWindowCommand = new ShowPayableAnalysisWindowCommand(Presenter, Context)); }
            set { _showPayableAnalysisWindowCommand = value; }
        }

        /// <summary>
        /// Combines the name part of the banner with the monetary part, which adds values only for
        /// customers and suppliers.
        /// </summary>
        public CardInfoBannerDetail GetBannerDetails()
        {
            var cardInfoBannerDetail = GetCardBannerDetailForName();

            cardInfoBannerDetail = GetCardBannerDetailForMonetary(cardInfoBannerDetail);
            return cardInfoBannerDetail;
        }

        /// <summary>
        /// Only customers and suppliers get monetary values. The balance is rounded to 2 places
        /// with Math.Round's default to-even rule, so 10.125 becomes 10.12. Average days to pay is
        /// filled only when payment history exists, and Overdue is always taken from the container.
        /// </summary>
        private CardInfoBannerDetail GetCardBannerDetailForMonetary(CardInfoBannerDetail cardInfoBannerDetail)
        {
            if (AreMonetaryPanelsVisible())
            {
                if (DataRecord.CurrentBalance != null)
                {
                    cardInfoBannerDetail.Balance = Math.Round(DataRecord.CurrentBalance.Value, 2);
                }

                if (CardContainer.CardPaymentHistory != null)
                {
                    cardInfoBannerDetail.AverageDaysToPay = CardContainer.CardPaymentHistory.AverageDaysToPay;
                }

                cardInfoBannerDetail.Overdue = CardContainer.Overdue;
                cardInfoBannerDetail.AreMonetaryPanelsVisible = true;
            }

            return cardInfoBannerDetail;
        }

        /// <summary>
        /// Fills the name, ID, hold flag and supplier ABN, with monetary panels off by default.
        /// Unsaved records get no drill-down action; saved ones drill into LaunchAgedAnalysis.
        /// </summary>
        private CardInfoBannerDetail GetCardBannerDetailForName()
        {
            var cardInfoBannerDetail = new CardInfoBannerDetail
            {
                CardName = DataRecord.CardName,
                CardIdentifier = DataRecord.CardID,
                IsCreditOnHold = IsOnHold(),
                AreMonetaryPanelsVisible = false,
                SupplierAbn = DataRecord.SupplierAbn
            };

            if (DataRecord.IsNew)
            {
                cardInfoBannerDetail.DrillDownAction = null;
            }
            else
            {
                cardInfoBannerDetail.DrillDownAction = LaunchAgedAnalysis;
            }

            return cardInfoBannerDetail;
        }

        private bool AreMonetaryPanelsVisible()
        {
            return DataRecord.Type == CardType.Customer || DataRecord.Type == CardType.Supplier;
        }

        /// <summary>
        /// Converts a customer's price level of 0 into null on the business object, reversing the 0
        /// fallback used by SetCustomerDefaultTerms; other card types are left alone.
        /// </summary>
        public void SetDefaultCustomerSellingDetails()
        {
            if (DataRecord.Type == CardType.Customer)
            {
                if (((ICustomer)DataRecord.BusinessObject).SellingDetails.PriceLevelId == 0)
                {
                    ((ICustomer)DataRecord.BusinessObject).SellingDetails.PriceLevelId = null;
                }
            }
        }

        /// <summary>
        /// Refreshes the card lookup cache and the cash payment card extras cache, and does nothing
        /// when Context is null.
        /// </summary>
        public void RefreshCardLookupDataCache()
        {
            if (Context != null)
            {
                Context.RefreshLookupDataCache<ICardLookup>();
                Context.RefreshLookupDataCache<ICashPaymentCardExtras>();
            }
        }

        public void SetCardRegisters(IEnumerable<ICardRegister> history)
        {
            CardRegisters = history;
        }

        /// <summary>
        /// Document upload depends only on whether the file is online.
        /// </summary>
        public bool IsUploadDocEnabled()
        {
            return Context.IsOnlineFile;
        }

        /// <summary>
        /// Counts attachments by the card's UID string, asking the context for that single key;
        /// offline files return 0 without a query.
        /// </summary>
        public int NumOfAttachments()
        {
            if (IsUploadDocEnabled())
            {
                var result = Context.GetCount(new List<string> { DataRecord.Uid.ToString() });
                return result[DataRecord.Uid.ToString()];
            }

            return 0;
        }

        // Flare specifics

        public bool WasOnboardedWithFlare => (_onboardedInvitationResult ?? CheckOnboardedWithFlare()).FlareOnboarded;
        /// <summary>
        /// Both onboarding flags share one cached result from CheckOnboardedWithFlare, which is
        /// fetched on the first read of either flag.
        /// </summary>
        public bool FlareSnapshotCreated => (_onboardedInvitationResult ?? CheckOnboardedWithFlare()).SnapshotCreated;

        /// <summary>
        /// The status, flow type and success flag all come from one cached invite status result.
        /// CheckFlareInviteStatus is public and re-queries, replacing the cache.
        /// </summary>
        public FlareOnboardingInviteStatus OnboardingInviteStatus => (_onboardingInviteStatusResult ?? CheckFlareInviteStatus()).InviteStatus;
        /// <summary>
        /// Result of the onboarded check; null until first requested.
        /// </summary>
        private IEmployeeSelfOnboardingCheckOnboardedContainerResult _onboardedInvitationResult;
        /// <summary>
        /// Result of the invite status query; null until first requested or refreshed.
        /// </summary>
        private IOnboardingInviteStatusContainerResult _onboardingInviteStatusResult;
        private FlareOnboardingInvitationFlowType OnboardingInvitationFlowType => (_onboardingInviteStatusResult ?? CheckFlareInviteStatus()).InviteStatusType;
        private bool IsRetrieveInviteStatusSuccessful => (_onboardingInviteStatusResult ?? CheckFlareInviteStatus()).Success;

        /// <summary>
        /// Queries using the record's IsNew flag and Id, then caches the result for
        /// WasOnboardedWithFlare and FlareSnapshotCreated.
        /// </summary>
        private IEmployeeSelfOnboardingCheckOnboardedContainerResult CheckOnboardedWithFlare()
        {
            _onboardedInvitationResult = FlareHelper.CheckOnboardedWithFlare(DataRecord.IsNew, DataRecord.Id);
            return _onboardedInvitationResult;
        }
        /// <summary>
        /// Queries by record Id and the current edit mode, overwriting any earlier cached status.
        /// </summary>
        public IOnboardingInviteStatusContainerResult CheckFlareInviteStatus()
        {
            _onboardingInviteStatusResult = FlareHelper.RetrieveFlareOnboardingInviteStatus(DataRecord.Id, EntInfo.Mode);
            return _onboardingInviteStatusResult;
        }

        /// <summary>
        /// Checks if Invite status is visible
        /// </summary>
        /// <returns></returns>
        public (bool inviteStatusVisible , bool showRecordActivityLink) CheckInviteStatusDescriptionVisible()
        {
            // Non-employee cards show neither item. For employees, the description is visible only
            // when the helper allows the status and the retrieval succeeded. The activity link
            // depends only on the flow type being Remote.
            if (DataRecord.Type != CardType.Employee)
            {
                return (false, false);
            }

            bool inviteStatusVisible = FlareHelper.IsInviteStatusVisible(OnboardingInviteStatus);
            bool showRecordActivityLink = OnboardingInvitationFlowType == FlareOnboardingInvitationFlowType.Remote;
            return (inviteStatusVisible && IsRetrieveInviteStatusSuccessful, showRecordActivityLink);
        }

        /// <summary>
        /// Checks if request employee details button should be displayed
        /// </summary>
        /// <returns></returns>
        public bool CheckRequestEmployeeDetailsButtonVisible()
        {
            // The button appears only for individual employee cards on Flare-enabled files, in
            // Change mode, with a writable context and a successfully retrieved status. It is also
            // hidden whenever the invite status description would be visible, so the two never
            // show together.
            if (FlareHelper.FlareEnabled
                && DataRecord.Type == CardType.Employee
                && DataRecord.IsIndividual)
            {
                if (EntInfo.Mode == EditMode.Change
                    && !Context.IsReadOnly
                    && IsRetrieveInviteStatusSuccessful)
                {
                    return !FlareHelper.IsInviteStatusVisible(OnboardingInviteStatus);
                }
            }

            return false;
        }


        
        /// <summary>
        /// Returns (None, null) without showing anything when Flare is disabled. Otherwise it shows
        /// the invite dialog and reads its reason, using None when the dialog returns no
        /// UIInviteEmployeeResult.
        /// </summary>
        public (FlareActionOnOnboardingWindowClosed, int?) ShowFlareSelfOnboardingForm(EntityInfo eInfo, BeginNotificationRefreshMethod invokeParentRefreshMethod)
        {
            var action = FlareActionOnOnboardingWindowClosed.None;
            int? employeeId = null;

            if (FlareHelper.FlareEnabled)
            {
                FlareHelper.TrackOpenSelfOnboardingForm("CardDetail intercept");
                var result = Presenter.ShowUIViewDialog(invokeParentRefreshMethod, UIViewType.CardFileDialogFlareInviteForm, eInfo) as UIInviteEmployeeResult;
                action = result?.Reason ?? FlareActionOnOnboardingWindowClosed.None;

                if (action != FlareActionOnOnboardingWindowClosed.None)
                {
                    IEmployeeSelfOnboardingDetails details = result?.Employee;

                    if (action == FlareActionOnOnboardingWindowClosed.PrefillEmployeeCard)
                    {
                        // The new EntityInfo is built in NewFromOther mode with the details as the
                        // second parameter, which is exactly what PrefillEmployeeDetails requires
                        // before it copies anything into the current record.
                        var newEInfo = new EntityInfo(typeof(UICard), 0, EditMode.NewFromOther, CardType.Employee, details);
                        PrefillEmployeeDetails(newEInfo);
                    }
                    else if (action == FlareActionOnOnboardingWindowClosed.OpenEmployeeInEditMode)
                    {
                        // For OpenEmployeeInEditMode the employee id is handed back to the caller;
                        // it is null if the dialog returned no details.
                        employeeId = details?.EmployeeId;
                    }
                }
            }

            return (action, employeeId);
        }

        /// <summary>
        /// Tracks creation only for employee cards opened in NewFromOther mode, sending
        /// Context.SavedCardId along with the record's UID.
        /// </summary>
        public void TrackEmployeeCardCreation()
        {
            if (DataRecord.Type == CardType.Employee)
            {
                if (EntInfo.Mode == EditMode.NewFromOther)
                {
                    CardTracker.TrackEmployeeCardCreation(Context.SavedCardId, DataRecord.Uid);
                }
            }
        }
    }
}
