/*
 * Drives the send-to-accountant screen. It builds the settings record from company settings and
 * session-stored choices, lists the choices the screen offers, and hands the chosen action to the
 * send-to-accountant service, which does the sending and reports progress. The controller's
 * DataRecord holds the user's choices; most action methods take a controller argument, read that
 * instance's DataRecord and call services through this one's context. SaveSessionSetting writes
 * the session values, and RetrieveSessionSetting and GetDataObject read them back with the same
 * defaults. SendToAccountantSessionStore holds those values, and once SetSessionStore attaches
 * one, its change event makes the controller reset its data.
 */
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.SendToAccountant;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Interface.CompanyFile.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.CompanyFile.ImportExport;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.SendToAccountant;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

using System;
using TaxCode = VALNEVIK.Huxley.API.Configuration.TaxCode;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using VALNEVIK.Huxley.API.Services.Helpers.SendToAccountant;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using System.Data.OleDb;
using VALNEVIK.Huxley.ApplicationServices.InventorySvcHelpers;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.DataServices;
using System.Net.Mail;
using VALNEVIK.Huxley.UI.Controllers.Accounts;
using VALNEVIK.Huxley.ApplicationServices.BASLink;

namespace VALNEVIK.Huxley.UI.Controllers.SendToAccountant
{
    /// <summary>
    /// Business-object controller over ISendToAccountantSettings records; it overrides GetNewItem
    /// and GetDataObject to build those records.
    /// </summary>
    public class SendToAccountantController : BaseControllerBusinessObject<ISendToAccountantServiceHelper,
        ISendToAccountantSettings, ISendToAccountantSettings,
        UISendToAccountantSettingsList, UISendToAccountantSettings>

    {
        /// <summary>
        /// The session store now attached; SetSessionStore wires its PropertyChanged to
        /// StorePropertyChanged.
        /// </summary>
        private SendToAccountantSessionStore _store;
        /// <summary>
        /// One handler instance is kept across calls so the same delegate can be detached from the
        /// old store and attached to the new one.
        /// </summary>
        private PropertyChangedEventHandler _sessionStoreChanged;

         public override ISendToAccountantSettings GetNewItem()
        {
            // Returns blank settings from the service; GetDataObject is the method that fills in
            // stored choices and defaults.
            return ObjectService.GetNewSendToAccountantSettings();
        }

        /// <summary>
        /// Compresses the information chosen in the given controller's record, with its file name,
        /// into the folder picked for that record's action; save is passed through to the service
        /// unchanged.
        /// </summary>
        public void CompressFiles(SendToAccountantController controller, bool save)
        {
            // The folder depends on the action: the documents AOLink folder for sending, the temp
            // folder for email, an empty string otherwise.
            var saveFileName = CreateDefaultFolder(controller.DataRecord.Action);
            this.ObjectService.CompressFiles(controller.DataRecord.InformationRequired, saveFileName,
                controller.DataRecord.MyeFileName, save);
        }

        /// <summary>
        /// Compresses reports under the record's zip file name into the folder picked for its
        /// action.
        /// </summary>
        public void CompressReports(SendToAccountantController controller, bool save)
        {
            var saveFileName = CreateDefaultFolder(controller.DataRecord.Action);
            this.ObjectService.CompressReports(saveFileName, controller.DataRecord.ZipFileName, save);
        }

        /// <summary>
        /// Returns the output folder for an action: the AOLink subfolder of the current user's
        /// documents path for SendToAccountant, the system temp path for Email, and an empty string
        /// for any other action.
        /// </summary>
        public string CreateDefaultFolder(SendToAccountantAction action)
        {
            var personalPath = string.Empty;
            switch (action)
            {
                case SendToAccountantAction.SendToAccountant:
                    personalPath = this.Context.GetCurrentUserDocumentsPath(true);
                    // Creates the AOLink subfolder on first use so the output has a folder to go
                    // into.
                    if (!System.IO.Directory.Exists(personalPath + @"\AOLink")) System.IO.Directory.CreateDirectory(personalPath + @"\AOLink");
                    personalPath = personalPath + @"\AOLink";
                    break;
                case SendToAccountantAction.Email:
                    personalPath = System.IO.Path.GetTempPath();
                    break;
            }

            return personalPath;
        }

        /// <summary>
        /// Expects eInfo.Parameters to be an object array of at least three items: item 1 the BAS
        /// link options and item 2 a nullable total BAS count. An item of another type becomes null
        /// through the as casts.
        /// </summary>
        public void PerformAction(EntityInfo eInfo, SendToAccountantProgress percentComplete, SendToAccountantController controller)
        {
            var BASLinkOptions = ((object[])eInfo.Parameters)[1] as IBASLinkOptions;
            var totalBASCount = ((object[])eInfo.Parameters)[2] as int?;

            var sendToAccountantService = ((IServiceCreator)Context).CreateService<ISendToAccountantService>();
            // The progress handler is attached only around the SendToAccountant call and removed
            // after it returns, so the service does not keep the caller's handler between runs.
            if (percentComplete != null)
            {
                sendToAccountantService.SendToAccountantProgress +=  percentComplete;
            }

            // A null linked accountant id is sent as 0 and a null BAS count as -1.
            sendToAccountantService.SendToAccountant(controller.DataRecord.Action, 
                controller.DataRecord.InformationRequired,
                controller.DataRecord.SelectedFY,
                controller.DataRecord.StartReportingMonth,
                controller.DataRecord.EndReportingMonth,
                controller.DataRecord.Is13Period,
                controller.DataRecord.LinkAccountantCardId.HasValue ? controller.DataRecord.LinkAccountantCardId.Value : 0,
                BASLinkOptions,
                totalBASCount != null ? totalBASCount.Value : -1,
                controller.DataRecord.IsBasGenerated,
                controller.DataRecord.MyeFileName);

            if (percentComplete != null)
            {
                sendToAccountantService.SendToAccountantProgress -= percentComplete;
            }           
        }

        /// <summary>
        /// Returns the service's result; on true the company settings cache is cleared so later
        /// reads reload settings the service may have changed.
        /// </summary>
        public bool CheckAOEntityId()
        {
            var sendToAccountantService = ((IServiceCreator)Context).CreateService<ISendToAccountantService>();
            var returnResult = sendToAccountantService.CheckAndGenerateAoEntityId();
            if (returnResult)
            {
                Context.ClearCache(SetType.CompanySettings);
            }

            return returnResult;
        }

        public bool CheckFinancialDateValidation(DateTime? sectionDate)
        {
            return ((IServiceCreator)Context).CreateService<ISendToAccountantService>().CheckFinancialDateValidation(sectionDate);
        }

        /// <summary>
        /// Stores newAddress as the email of the card address at index and saves the card, then
        /// copies it into the record.
        /// </summary>
        public void SetEmailAddress(SendToAccountantController controller, int index, string newAddress)
        {
            if (index >= 0 && controller.DataRecord.Card != null)
            {
                var cardService = ((IServiceCreator)Context).CreateService<ICardService>();
                var card = cardService.GetItemById(controller.DataRecord.Card.Id);
                if (card != null)
                {
                    IAddress addr;
                    // Card addresses are keyed from 1 while index is zero-based, so index 0 maps
                    // to key 1. A missing slot is filled with a new address from the card service
                    // before the email is set.
                    if (!card.Addresses.ContainsKey(index + 1))
                    {
                        card.Addresses.Add(index + 1, cardService.GetNewAddress());
                        addr = card.Addresses[index + 1];
                    }
                    else
                    {
                        addr = card.Addresses[index + 1];
                    }

                    if (addr != null)
                    {
                        addr.Email = newAddress;
                        cardService.UpdateItem(card);
                    }
                }
            }

            // The record's email is updated even when the index is negative, the record has no
            // card, or the card could not be loaded.
            controller.DataRecord.EmailAddress = newAddress;
        }

        /// <summary>
        /// Reads the email of the card address at the zero-based index into the record, or an empty
        /// string when there is none.
        /// </summary>
        public void SetEmailAddress(SendToAccountantController controller, int index)
        {
            var emailAddress = string.Empty;
            if (index >= 0 && controller.DataRecord.Card != null)
            {
                var cardService = ((IServiceCreator)Context).CreateService<ICardService>();
                var card = cardService.GetItemById(controller.DataRecord.Card.Id);
                if (card != null)
                {
                    // FirstOrDefault yields a default pair with a null Value when the key is
                    // absent, which leaves the email empty.
                    var pair = card.Addresses.FirstOrDefault(x => x.Key == index + 1);
                    if (pair.Value != null)
                    {
                        emailAddress = pair.Value.Email;
                    }
                }
            }
            controller.DataRecord.EmailAddress = emailAddress;
        }

        /// <summary>
        /// Lists every EmailAddressNames value in declaration order, each paired with its localised
        /// text for the product profile.
        /// </summary>
        public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList()
        {
            var list = new List<KeyValuePair<EmailAddressNames, string>>();
            foreach (EmailAddressNames name in Enum.GetValues(typeof(EmailAddressNames)))
            {
                list.Add(new KeyValuePair<EmailAddressNames, string>(name, name.GetLocalisedText(this.ProductProfile)));
            }

            return list;
        }

        /// <summary>
        /// Offers exactly three options in a fixed order: Standardised, SLP, then BASLink, each
        /// with its localised text.
        /// </summary>
        public List<KeyValuePair<SendToAccountantOption, string>> GetSendToAccountantOptions()
        {
            var list = new List<KeyValuePair<SendToAccountantOption, string>>();
           
            var tempList = new List<SendToAccountantOption>();
            tempList.Add(SendToAccountantOption.Standardised);
            tempList.Add(SendToAccountantOption.SLP);
            tempList.Add(SendToAccountantOption.BASLink);

            foreach (var name in tempList)
            {
                list.Add(new KeyValuePair<SendToAccountantOption, string>(name, name.GetLocalisedText(this.ProductProfile)));
            }

            return list;
        }

        /// <summary>
        /// Returns null outside the AU compliance region. Otherwise it loads the saved options, or
        /// creates new ones with defaults when none exist, and overwrites the reporting month, year
        /// and 13-period flag from this controller's DataRecord.
        /// </summary>
        public IBASLinkOptions GetOptions()
        {
            if (Context.ProductProfile.ComplianceRegion == ComplianceRegion.AU)
            {
                var optionsService = ((IServiceCreator)Context).CreateService<IBASLinkOptionsService>();
                var BASLinkOptions = optionsService.GetBASLinkOptions();

                if (BASLinkOptions == null)
                {
                    BASLinkOptions = optionsService.GetNewBASLinkOptions();

                    BASLinkUtils.SetDefaultsOnBASLinkOptions(BASLinkOptions);
                }

                // Overwrite month select for current BAS option.
                BASLinkOptions.ReportingMonth = (short)Context.AccountingProperties.StartOfFinancialYear
                   .AddMonths(DataRecord.EndReportingMonth).Month;

                // The month set above is a calendar month: EndReportingMonth is an offset from the
                // start of the financial year, so an offset of 2 with a year starting in month 7
                // gives month 9.
                BASLinkOptions.ReportingYear = (short)DataRecord.SelectedFY;
                BASLinkOptions.Is13PeriodUsed = DataRecord.Is13Period;

                return BASLinkOptions;
            }

            return null;
        }

        public int[] GetFormSelectionChoices(IBASLinkOptions options)
        {
            var lmsService = ((IServiceCreator)Context).CreateService<IBASLinkService>();
            return lmsService.GetFormSelectionChoices(options);
        }

        /// <summary>
        /// Wraps each attachment path in an AttachmentContent whose type is chosen from the
        /// upper-cased file extension. The query is deferred, so the paths are read only when the
        /// notification helper enumerates it.
        /// </summary>
        public void SendMessageWithAttachment(string sendTo, string sendSubject, string sendMessage, IEnumerable<string> attachmentFiles)
        {
            var attachmentContents = from file in attachmentFiles
                                     select new AttachmentContent
                                     {
                                         ContentLocation = file,
                                         Type = Path.GetExtension(file.ToUpper()) == "PDF" ?
                                         VALNEVIK.Huxley.API.Entities.Notification.AttachmentContentType.PdfUrl : VALNEVIK.Huxley.API.Entities.Notification.AttachmentContentType.StreamDataBytes
                                     };
            var notificationHelper = new NotificationHelper(Context);
            notificationHelper.SendMessageWithoutForm(sendTo,
                                                      sendSubject,
                                                      sendMessage,
                                                      VALNEVIK.Huxley.API.Entities.Notification.EmailResourceType.SendToAccountant,
                                                      null,
                                                      attachmentContents);
        }

        /// <summary>
        /// Moves the change subscription from the previous store to the new one; passing null only
        /// detaches the old store.
        /// </summary>
        public void SetSessionStore(SendToAccountantSessionStore store)
        {
            if (_sessionStoreChanged == null)
            {
                _sessionStoreChanged = StorePropertyChanged;
            }

            if (_store != null)
            {
                _store.PropertyChanged -= _sessionStoreChanged;
            }

            _store = store;

            if (_store != null)
            {
                _store.PropertyChanged += _sessionStoreChanged;
            }

            _store = store;
        }

        /// <summary>
        /// Any property change on the attached store, whatever its name, resets the controller's
        /// data with true.
        /// </summary>
        private void StorePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ResetData(true);
        }

        /// <summary>
        /// Writes the period, 13-period flag, year and information option to the session store,
        /// under the keys that RetrieveSessionSetting and GetDataObject read back.
        /// </summary>
        public void SaveSessionSetting()
        {
            Context.SessionStore.SetInt(StoreKeys.StartReportingMonth, DataRecord.StartReportingMonth);
            Context.SessionStore.SetInt(StoreKeys.EndReportingMonth, DataRecord.EndReportingMonth);
            Context.SessionStore.SetBoolean(StoreKeys.Is13Period, DataRecord.Is13Period);
            Context.SessionStore.SetInt(StoreKeys.SelectedFY, DataRecord.SelectedFY);
            Context.SessionStore.SetObject(StoreKeys.InformationRequired, DataRecord.InformationRequired);

            var settingsService = ((IServiceCreator)Context).CreateService<ICompanySettingsService>();
            var settings = settingsService.GetSettings() as IIntCompanySettings;
            // The linked accountant id is kept in company settings, not the session, and is 0 when
            // none is linked. The cache is cleared after saving so later reads reload the
            // settings.
            if (settings != null)
            {
                settings.AOAccountantId = DataRecord.LinkAccountantCardId.HasValue ? DataRecord.LinkAccountantCardId.Value : 0;
            }
            settingsService.SetSettings(settings);
            Context.ClearCache(SetType.CompanySettings);
        }

        /// <summary>
        /// Builds a session store from saved session values, with defaults for anything not saved.
        /// The store is attached last, so setting these first values does not trigger a reset.
        /// </summary>
        public SendToAccountantSessionStore RetrieveSessionSetting()
        {
            var store = new SendToAccountantSessionStore();
            
            // The default period is the current month's zero-based offset from the first fiscal
            // month. With last fiscal month 6 the next month is 7, so current month 9 gives 9 + 5
            // = 14, reduced to 2. The result always lies from 0 to 11.
            var nextMonth = Context.AccountingProperties.LastFiscalMonth == 12 ? 1 : (Context.AccountingProperties.LastFiscalMonth) + 1;
            var month = ((DateUtility.TodayForClient()).Month + (12 - nextMonth));
            if (month >= 12)
            {
                month = month - 12;
            }

            store.StartReportingMonth = Context.SessionStore.GetInt(StoreKeys.StartReportingMonth, month);
            store.EndReportingMonth = Context.SessionStore.GetInt(StoreKeys.EndReportingMonth, month);

            // The default information option is BASLink in the AU region and Standardised
            // elsewhere.
            var basOption = Context.ProductProfile.ComplianceRegion == VALNEVIK.Huxley.API.Configuration.ComplianceRegion.AU
                ? SendToAccountantOption.BASLink : SendToAccountantOption.Standardised;

            store.InformationRequired = (SendToAccountantOption)Context.SessionStore.GetObject(StoreKeys.InformationRequired, basOption);
            // Unsaved values default to a 13-period year, not the next financial year, and the
            // current fiscal year.
            store.Is13Period = Context.SessionStore.GetBoolean(StoreKeys.Is13Period) ?? true;
            store.IsNextFY = Context.SessionStore.GetBoolean(StoreKeys.IsNextFY) ?? false;
            store.SelectedFY = Context.SessionStore.GetInt(StoreKeys.SelectedFY) ?? Context.AccountingProperties.CurrentFiscalYear;

            this.SetSessionStore(store);

            return store;
        }

        /// <summary>
        /// Builds the record the screen edits: the linked accountant id from company settings,
        /// session choices with the same defaults as RetrieveSessionSetting, and an email subject
        /// naming the company.
        /// </summary>
        public override ISendToAccountantSettings GetDataObject()
        {
            var settingsService = ((IServiceCreator)Context).CreateService<ICompanySettingsService>();
            var settings = ObjectService.GetNewSendToAccountantSettings();
            // The direct cast requires the company settings object to implement
            // IIntCompanySettings; otherwise it throws InvalidCastException.
            settings.LinkAccountantCardId = ((IIntCompanySettings)settingsService.GetSettings()).AOAccountantId;

            var basOption = Context.ProductProfile.ComplianceRegion == VALNEVIK.Huxley.API.Configuration.ComplianceRegion.AU
               ? SendToAccountantOption.BASLink : SendToAccountantOption.Standardised;

            settings.InformationRequired = (SendToAccountantOption)Context.SessionStore.GetObject(StoreKeys.InformationRequired, basOption);

            // Same zero-based month offset as RetrieveSessionSetting: with a year ending in month
            // 12 the next month is 1, so current month 3 gives 3 + 11 = 14, reduced to 2.
            var nextMonth = Context.AccountingProperties.LastFiscalMonth == 12 ? 1 : (Context.AccountingProperties.LastFiscalMonth) + 1;
            var month = ((DateUtility.TodayForClient()).Month + (12 - nextMonth));
            if (month >= 12)
            {
                month = month - 12;
            }

            settings.StartReportingMonth = Context.SessionStore.GetInt(StoreKeys.StartReportingMonth, month);
            settings.EndReportingMonth = Context.SessionStore.GetInt(StoreKeys.EndReportingMonth, month);
            settings.Is13Period = Context.SessionStore.GetBoolean(StoreKeys.Is13Period) ?? true;
            settings.SelectedFY = Context.SessionStore.GetInt(StoreKeys.SelectedFY) ?? Context.AccountingProperties.CurrentFiscalYear;
            settings.Subject = string.Format("VALNEVIK Export Data from {0}.", Context.Company.CompanyName);
            return settings;
        }

        /// <summary>
        /// Lists the selectable financial years, newest first, from the year after the current one
        /// down to the year that holds the conversion date, or the purge date when that is later.
        /// </summary>
        public List<KeyValuePair<int, string>> GetFinancialYearOptions()
        {
            var localOptions = new List<KeyValuePair<int, string>>();
            var currentDate = DateUtility.ToKind(Context.AccountingProperties.ConvertDate, DateTimeKind.Unspecified);

            // A purge date later than the conversion date becomes the lower bound instead.
            if (Context.CompanySettings.PurgeDate != null)
            {
                var purgeDate = DateUtility.ToKind(Context.CompanySettings.PurgeDate, DateTimeKind.Unspecified);
                if (purgeDate > currentDate)
                {
                    currentDate = (DateTime)Context.CompanySettings.PurgeDate;
                }
            }
            // The earliest year is the date's calendar year when the date falls in the fiscal year
            // numbered by that calendar year; otherwise it is the following year.
            var minFY = DateUtility.IsInFinancialYear(currentDate, currentDate.Year,
                Context.AccountingProperties.LastFiscalMonth)
                ? currentDate.Year
                : currentDate.Year + 1;

            var fyID = 0;

            var maxFY = Context.AccountingProperties.CurrentFiscalYear;
            // The offset starts at -1 so the first entry is the year after the current one. With
            // current year 10 and earliest year 8 the entries are 11 Next Year, 10 This Year, 9
            // Last Year and 8 with a plain label. If the earliest year is above the next year, the
            // list is empty.
            for (var undefinedyear = -1; maxFY - undefinedyear >= minFY; undefinedyear++)
            {
                fyID = maxFY - undefinedyear;
                string localtext;
                switch (undefinedyear)
                {
                    case -1:
                        localtext = $"Next Year (FY {fyID})";
                        break;
                    case 0:
                        localtext = $"This Year (FY {fyID})";
                        break;
                    case 1:
                        localtext = $"Last Year (FY {fyID})";
                        break;
                    default:
                        localtext = $"FY {fyID}";
                        break;
                }

                localOptions.Add(new KeyValuePair<int, string>(fyID, localtext));
            }

            return localOptions;
        }
    }

    /// <summary>
    /// Serializable holder for the screen's session choices. Each setter stores the value and
    /// raises PropertyChanged with the property name only when the value changes, so assigning the
    /// same value again causes no reset.
    /// </summary>
    [Serializable()]
    public class SendToAccountantSessionStore : INotifyPropertyChanged
    {
        private bool _isNextFY;
        /// <summary>
        /// Backing field for SelectedFY.
        /// </summary>
        private int _selectFY;
        private int _startReportingMonth;
        private int _endReportingMonth;
        private bool _is13Period;
        private SendToAccountantOption _informationRequired;

        /// <summary>
        /// The event's backing field is left out of serialization so subscribers such as the
        /// controller are not serialized with the store.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        public int StartReportingMonth
        {
            get { return _startReportingMonth; }
            set
            {
                if (_startReportingMonth != value)
                {
                    _startReportingMonth = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("StartReportingMonth"));
                    }
                }
            }
        }

        public int EndReportingMonth
        {
            get { return _endReportingMonth; }
            set
            {
                if (_endReportingMonth != value)
                {
                    _endReportingMonth = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("EndReportingMonth"));
                    }
                }
            }
        }

        public bool IsNextFY
        {
            get { return _isNextFY; }
            set
            {
                if (_isNextFY != value)
                {
                    _isNextFY = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsNextFY"));
                    }
                }
            }
        }

        public int SelectedFY
        {
            get
            {
                return _selectFY;
            }
            set
            {
                if (_selectFY != value)
                {
                    _selectFY = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedFY"));
                }
            }
        }

        public bool Is13Period
        {
            get { return _is13Period; }
            set
            {
                if (_is13Period != value)
                {
                    _is13Period = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Is13Period"));
                    }
                }
            }
        }

        public SendToAccountantOption InformationRequired
        {
            get { return _informationRequired; }
            set
            {
                if (_informationRequired != value)
                {
                    _informationRequired = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("InformationRequired"));
                    }
                }
            }
        }
    }
}
