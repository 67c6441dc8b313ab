/*
 * Runs the import and export screens for company data. It fills the dropdowns, lists the fields a
 * file can carry, and runs four jobs through the services reached via ObjectService and Context:
 * text exports, file imports, receive-from-accountant loads and ImportRetailManager loads.
 * DataRecord is the shared state: it carries the chosen type and subtype, file names, headers,
 * column mappings and results from one call to the next, beside _tracker for the running
 * background import and the Success and ExportError flags. A file import runs in order: choose the
 * type, read headers, build and match mappings, validate, then ImportFileAsync followed by
 * OnImportCompleted. Export filters go to the session store, and a restored filter is watched so
 * that any change to it reloads the data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.ApplicationServices.ImportExport.Import;
using VALNEVIK.Huxley.PresentationDomain.ImportExport;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.Export;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ImportExport;
using VALNEVIK.Huxley.UI.Model.Facades.Search;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using VALNEVIK.Huxley.Utilities.UtilityLibraryExtensions;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Controller over UIImportExportSettings records. DataRecord, ObjectService, Context,
    /// ProductProfile and ResetData are inherited from the base controller, since the class is not
    /// partial and declares none of them. It also answers IOnlineBackupRestoreEnabled for the
    /// screens that host it.
    /// </summary>
    public class ImportExportController : BaseControllerBusinessObject<IImportExportHelperService,
        IImportExportSettings, IImportExportSettings, UIImportExportSettingsList, UIImportExportSettings>, IOnlineBackupRestoreEnabled
    {
        #region Constructors

        /// <summary>
        /// Leaves _onlineBackupRestoreHelper null. IsOnlineBackupRestoreEnabled then builds a
        /// default helper from Context the first time it is asked.
        /// </summary>
        public ImportExportController()
        {
        }

        /// <summary>
        /// Takes a ready-made helper, which IsOnlineBackupRestoreEnabled then uses in place of
        /// building its own.
        /// </summary>
        public ImportExportController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The Lazy holds only a factory function, so the lambda is built once for all controllers.
        /// Each call to Value(this) still creates a new TelemetryTracker, using the version from
        /// that controller's cloud context (cast to IServiceContext) and its telemetry-enabled
        /// setting.
        /// </summary>
        private static readonly Lazy<Func<ImportExportController, TelemetryTracker>> _telemetryTrackerProvider =
            new Lazy<Func<ImportExportController, TelemetryTracker>>(() => (a => new TelemetryTracker(
                ((IServiceContext)a.Context.CloudContext).HuxleyVersion, a.Context.Config.IsTelemetryEnabled)));

        /// <summary>
        /// Cleared at the start of every ExportFile call and set when the export throws, both for
        /// an IOException shown to the user and for any other exception that is rethrown.
        /// </summary>
        public bool ExportError;
        /// <summary>
        /// Outcome flag written by several paths. ExportFile stores the export service's return
        /// value, OnImportCompleted sets it from the tracker's final status, CancelImport clears it
        /// at once, and both ImportRetailManager overloads report whether no result carried an
        /// error.
        /// </summary>
        public bool Success;

        /// <summary>
        /// Either injected through the constructor or created lazily in
        /// IsOnlineBackupRestoreEnabled.
        /// </summary>
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;
        /// <summary>
        /// Backing field for RbaSurchargeRemovalHelper, filled on first read.
        /// </summary>
        private IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;
        /// <summary>
        /// Tracker of the most recent background import, assigned by ImportFileAsync.
        /// OnImportCompleted and CancelImport dereference it without a check, so they need
        /// ImportFileAsync to have run first; IsImporting tolerates null.
        /// </summary>
        private IImportTracker _tracker;
        /// <summary>
        /// Matches whole attribute names such as Budgets_ThisYearPeriod3 or
        /// Budgets_NextYearPeriod12. It captures This or Next as "year" and the one- or two-digit
        /// period as "month", which the budget localisers turn into a real year and month name.
        /// </summary>
        private static Regex REGEX_FISCAL_YEAR = new Regex(@"^Budgets_(?<year>This|Next)YearPeriod(?<month>[0-9]{1,2})$");
        /// <summary>
        /// The filter currently watched for changes; replaced through SetSearchFilter.
        /// </summary>
        private ExportFilter _filter;
        /// <summary>
        /// Kept so that SetSearchFilter can detach the same delegate instance it attached when a
        /// new filter replaces the old one.
        /// </summary>
        private PropertyChangedEventHandler FilterChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Progress model exposed for decorator
        /// </summary>

        public ImportProgressModel Model { get; } = new ImportProgressModel();

        /// <summary>
        /// Import operations are reached through the helper service's ImportHelperService rather
        /// than through ObjectService itself.
        /// </summary>
        private IImportHelperService ImportService => ObjectService.ImportHelperService;

        public OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus => Context.OnlineRegistration.OnlinePaymentsRegistrationStatus;

        public Huxley.API.Enums.OnlinePayments.CustomerPaymentSurchargingRegistrationStatus SurchargingRegistrationStatus => Context.CustomerPaymentSurchargingRegistrationStatus;

        /// <summary>
        /// Built from Context on the first read and reused for the life of the controller.
        /// </summary>
        public IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper
        {
            get { return _rbaSurchargeRemovalHelper ?? (_rbaSurchargeRemovalHelper = new RbaSurchargeRemovalHelper(Context)); }
        }

        /// <summary>
        /// Asks the helper service for a fresh settings object rather than constructing one here.
        /// </summary>
        public override IImportExportSettings GetNewItem()
        {
            return ObjectService.GetNewImportExportSettings();
        }

        /// <summary>
        /// True only while the tracker reports Created or Processing. With no tracker, or any other
        /// status, the screen is told no import is running.
        /// </summary>
        private bool IsImporting
        {
            get { return _tracker != null && (_tracker.Status == ImportStatus.Created || _tracker.Status == ImportStatus.Processing); }
        }

        /// <summary>
        /// Fetched from the import service once and then cached on DataRecord, so later reads,
        /// including every type and subtype list call, reuse the same metadata.
        /// </summary>
        private ImportMetadata ImportMetadata
        {
            get
            {
                return DataRecord.ImportMetadata
                   ?? (DataRecord.ImportMetadata = ImportService.ImportMetadata);
            }
        }

        /// <summary>
        /// True when the metadata holds an entry for the exact pair of DataRecord.ImportType and
        /// ImportSubType. GetTypeMetadata returns null for any other pair, and LoadImportMappings
        /// needs a non-null entry.
        /// </summary>
        public bool IsImportTypeValid
        {
            get
            {
                return ImportMetadata.TypeMetadata.Any(a => a.Type == DataRecord.ImportType && a.SubType == DataRecord.ImportSubType);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts a new record into a known starting state: no import type or subtype chosen yet, and
        /// defaults for any file options still unset.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIImportExportSettings dataRecord)
        {
            dataRecord.ImportType = ImportExportTypes.None;
            dataRecord.ImportSubType = ImportExportSubTypes.None;

            // -1 serves as the "not set" value for these enums. An unset format becomes Fixed and
            // an unset first-line setting becomes Data, while values already chosen are left
            // alone.
            if (dataRecord.ImportFileFormat == (ImportExportFormat) (-1))
            {
                dataRecord.ImportFileFormat = ImportExportFormat.Fixed;
            }

            if (dataRecord.ImportFirstLineContent == (ImportExportFirstLine) (-1))
            {
                dataRecord.ImportFirstLineContent = ImportExportFirstLine.Data;
            }

            if (string.IsNullOrEmpty(dataRecord.ImportLogFileName))
            {
                // Only a missing log path is filled, pointing importlog.txt at the documents
                // folder the context returns for the current user.
                dataRecord.ImportLogFileName = Context.GetCurrentUserDocumentsPath(true) + @"\importlog.txt";
            }
        }

        #region Export Methods

        /// <summary>
        /// Criteria object the screen fills in before an export; ExportFile passes it on through
        /// DataRecord.ExportCriteria.
        /// </summary>
        public IExportCriteria GetNewExportCriterias()
        {
            return ObjectService.GetNewExportCriterias();
        }

        /// <summary>
        /// Writes the chosen subtype's records to DataRecord.FileName with the selected fields and
        /// criteria, and reports progress through the ExportProgress event.
        /// </summary>
        public void ExportFile()
        {
            string delimiter;

            // The service takes the delimiter as the token "CSV" or "TAB" rather than a character,
            // chosen from the record's comma-delimited flag.
            if (DataRecord.IsCommaDelimited)
            {
                delimiter = "CSV";
            }
            else
            {
                delimiter = "TAB";
            }
            try
            {
                ExportError = false;
                // Inside this class, ExportProgress names the event's current delegate. The
                // handlers subscribed right now are combined into the service's event, and
                // handlers added to this controller during the export are not forwarded.
                ObjectService.ExportProgress += ExportProgress;
                Success = ObjectService.ExportFile(DataRecord.ImportExportSubType, DataRecord.FileName, delimiter,
                    DataRecord.IsFirstLineHeader, DataRecord.ExportFields, DataRecord.ExportCriteria);
            }
            catch (IOException ex)
            {
                // A file problem such as a locked or missing path is shown as a message and
                // swallowed. Callers learn of it only through ExportError, and Success keeps its
                // earlier value.
                MessageBoxAlert.Show(MessageBoxAlertType.Information, "Export File Error:\r\n" + ex.Message);
                ExportError = true;
            }
            catch
            {
                // Any other failure is flagged and then rethrown to the caller unchanged.
                ExportError = true;
                throw;
            }
            finally
            {
                // Detaches the same delegate on every path, so repeated exports do not stack extra
                // progress handlers on the service.
                ObjectService.ExportProgress -= ExportProgress;
            }
        }

        /// <summary>
        /// Exports journal transactions between the criteria's from and to dates as an XML string
        /// and writes it to DataRecord.FileName.
        /// </summary>
        public void SendToCeeData()
        {
            // A new export service is created on each call, so its progress event only ever
            // carries the handler attached below.
            var exporter = ((IServiceCreator)Context).CreateService<IExportToCeeDataService>(false);
            // The service receives the source journal's localised display text for the current
            // product profile, not the enum value.
            var collection = DataRecord.JournalCriteria.SourceJournal.GetLocalisedText(Context.ProductProfile);
            try
            {
                exporter.ExportToCeeDataProgress += ExportToCeeDataProgress;
                // Both dates must be set. Value on an empty nullable throws
                // InvalidOperationException, which the IOException handler below does not catch.
                var xmlString = exporter.ExportToCeeData(DataRecord.JournalCriteria.FromDate.Value,
                    DataRecord.JournalCriteria.ToDate.Value, collection);
                // An empty result writes no file at all, so any existing file at that path is left
                // as it was.
                if (xmlString != string.Empty)
                {
                    // FileMode.Create creates the file or truncates an existing one, and the XML
                    // text is written as UTF-8 bytes through an in-memory buffer.
                    var xmlFile = new FileStream(DataRecord.FileName, FileMode.Create);
                    var memoryStream = new MemoryStream();
                    var xmlSource = Encoding.UTF8.GetBytes(xmlString);
                    memoryStream.Write(xmlSource, 0, xmlSource.Length);
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.WriteTo(xmlFile);
                    memoryStream.Close();
                    xmlFile.Close();
                }
            }
            catch (IOException ex)
            {
                // Only IOExceptions are shown to the user and swallowed; other errors reach the
                // caller.
                MessageBoxAlert.Show(MessageBoxAlertType.Information,
                    "Send to CeeData Error:\r\n" + ex.Message);
            }
            finally
            {
                // Removed in finally so the short-lived service does not keep a reference to the
                // controller's handlers.
                exporter.ExportToCeeDataProgress -= ExportToCeeDataProgress;
            }
        }

        // ReSharper disable once CyclomaticComplexity
        public IList<IExportField> GetAvailableFieldsForExport()
        {
            // GetDomainType also overwrites DataRecord.FileName with the subtype's default export
            // file name, so choosing fields resets any file name picked earlier.
            DataRecord.DomainType = GetDomainType(DataRecord.ImportExportSubType);

            // Fiscal year and starting month are read once here and used to name the budget period
            // fields in the loop below.
            var currentFiscalYear = Context.AccountingProperties.CurrentFiscalYear;
            var startFiscalMonth = Context.AccountingProperties.StartOfFinancialYear.Month;

            // The service returns every field for the domain type. The branches below narrow that
            // list using the prefix of each field's attribute enum name.
            IList<IExportField> availableFields = ObjectService.GetAvailableFieldsForExport(DataRecord.DomainType);

            // filteredFieldList starts as the same list object as availableFields. Branches that
            // call Where/ToList replace it with a new list, while the journal branch edits it in
            // place.
            var filteredFieldList = availableFields;

            //Filter tax code fields per tax code subtype
            if (DataRecord.ImportExportType == ImportExportTypes.TaxCode)
            {
                // ContaxCode keeps only fields whose attribute name begins with "ConTaxCode_".
                // Every other tax code subtype keeps only "NonConTaxCode_" fields.
                if (DataRecord.ImportExportSubType == ImportExportSubTypes.ContaxCode)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("ConTaxCode_")).ToList();

                }
                else
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("NonConTaxCode_")).ToList();
                }
            }
            else if (DataRecord.ImportExportType == ImportExportTypes.Card)
            {
                //Customer import
                if (DataRecord.ImportExportSubType == ImportExportSubTypes.Customer)
                {
                    // Card subtypes keep the shared "Card_" fields plus their own prefix. For
                    // example, Customer keeps Card_ and CustomerCard_ fields and drops
                    // SupplierCard_ and EmployeeCard_ ones.
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Card_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("CustomerCard_")).ToList();
                }
                //Employee import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.EmployeeCard)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Card_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("EmployeeCard_")).ToList();
                }
                //Supplier import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.Supplier)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Card_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("SupplierCard_")).ToList();
                }
                //Personal import 
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.Personal)
                {
                    // Personal cards have no prefix of their own, so only the shared Card_ fields
                    // remain.
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Card_")).ToList();
                }
            }
            else if (DataRecord.ImportExportType == ImportExportTypes.Purchase)
            {
                //Service purchase import
                if (DataRecord.ImportExportSubType == ImportExportSubTypes.ServicePurchase)
                {
                    // Purchase layouts keep the shared "Purchases_" fields plus the layout's own
                    // prefix, such as "ItemPurchases_" or "MiscPurchases_". A purchase subtype not
                    // listed here keeps the full list.
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Purchases_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("ServicePurchases_")).ToList();
                }
                //Item purchase import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.ItemPurchase)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Purchases_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("ItemPurchases_")).ToList();
                }
                //Professional purchase import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.ProfessionalPurchase)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Purchases_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("ProfessionalPurchases_")).ToList();
                }
                //Miscellaneous purchase import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.MiscellaneousPurchase)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Purchases_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("MiscPurchases_")).ToList();
                }
            }
            else if (DataRecord.ImportExportType == ImportExportTypes.Sale)
            {
                //Service sale import
                if (DataRecord.ImportExportSubType == ImportExportSubTypes.ServiceSale)
                {
                    // Sale layouts follow the same pattern with "Sales_" as the shared prefix plus
                    // one layout prefix, for example "TimeBillingSales_" for time billing sales.
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Sales_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("ServiceSales_")).ToList();
                }
                // Item invoice import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.ItemSale)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Sales_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("ItemSales_")).ToList();
                }
                //Professional invoice import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.ProfessionalSale)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Sales_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("ProfessionalSales_")).ToList();
                }
                //Miscelleaneous invoice import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.MiscellaneousSale)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Sales_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("MiscSales_")).ToList();
                }
                //Timebilling invoice import
                else if (DataRecord.ImportExportSubType == ImportExportSubTypes.TimeBillingSale)
                {
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString().StartsWith("Sales_") ||
                                                                   x.ImportExportAttribute.ToString().StartsWith("TimeBillingSales_")).ToList();
                }
            }

            else if (DataRecord.ImportExportType == ImportExportTypes.Account)
            {
                // Don't allow parent account import in company file where UseAlphaAccountIdentifier is disabled
                if (DataRecord.ImportExportSubType == ImportExportSubTypes.Account
                    && !Context.HuxleyCompanyPreferences.UseAlphaAccountIdentifier)
                {
                    // Parent account identifier is dropped only for the Account subtype when alpha
                    // account identifiers are off. Budgets and other account subtypes keep the
                    // full list.
                    filteredFieldList = availableFields.Where(x => x.ImportExportAttribute.ToString() != "Account_ParentAccountIdentifier").ToList();
                }
            }
            else if (DataRecord.ImportExportType == ImportExportTypes.Journal) //Remove multicurrency fields if multi-currency is disabled
            {
                // Without multi-currency the foreign-amount fields are removed. No filtered copy
                // exists on this branch, so the removal is made on the list the service returned.
                if (!Context.CompanyPreferences.UseMultiCurrency2)
                {
                    var ignoreFields = new List<string> {
                        "GeneralJournal_AmountForeign",
                        "GeneralJournal_EffectiveTaxAmountForeign"
                    };

                    // EndsWithAny with OrdinalIgnoreCase drops any attribute whose name ends with
                    // either listed name, whatever its case.
                    filteredFieldList.RemoveItems(x => x.ImportExportAttribute.ToString().EndsWithAny(ignoreFields, StringComparison.OrdinalIgnoreCase));
                }
            }

            // Every remaining field gets a display name from its attribute's localised text.
            // Budget period fields then have that text filled in as a format string.
            foreach (var field in filteredFieldList)
            {
                field.Name = field.ImportExportAttribute.GetLocalisedText(ProductProfile);
                // Only the budget period attributes match the regex; all other fields keep their
                // plain localised name.
                var match = REGEX_FISCAL_YEAR.Match(field.ImportExportAttribute.ToString());
                if (match.Success)
                {
                    int year = currentFiscalYear;
                    // A "Next" year field names the fiscal year after the current one.
                    if (match.Groups["year"].Value != "This") year++;
                    // The period counts from the first month of the financial year. With a start
                    // month of 7, period 3 gives 7+3-1 = 9, the ninth month name.
                    int month = startFiscalMonth + int.Parse(match.Groups["month"].Value) - 1;
                    string monthName;
                    // Periods past December wrap into the next calendar year's months. With a
                    // start month of 7, period 8 gives 14, and 14-13 = 1 selects the second month
                    // name.
                    if (month > 12)
                    {
                        monthName = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.MonthNames[month - 13];
                    }
                    else
                    {
                        monthName = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.MonthNames[month - 1];
                    }
                    // The localised name is treated as a format string, with the year as argument
                    // 0 and the month name as argument 1.
                    field.Name = string.Format(field.Name, year, monthName);
                }
            }

            return filteredFieldList;
        }

        /// <summary>
        /// Returns the three thirteenth-period choices in a fixed order, paired with their
        /// localised text, or null when no data record is loaded.
        /// </summary>
        public List<KeyValuePair<ThirteenPeriodOptions, string>> GetThirteenPeriodOptions()
        {
            var list = new List<KeyValuePair<ThirteenPeriodOptions, string>>();
            if (IsDataRecordLoaded)
            {
                var options = new List<ThirteenPeriodOptions>();
                options.Add(ThirteenPeriodOptions.IgnoreThirteenPeriod);
                options.Add(ThirteenPeriodOptions.Only13PeriodDuringFiscalYear);
                options.Add(ThirteenPeriodOptions.Only13PeriodDuringClosingPeriod);
                foreach (var thirteenPeriodOption in options)
                {
                    list.Add(new KeyValuePair<ThirteenPeriodOptions, string>(thirteenPeriodOption,
                        thirteenPeriodOption.GetLocalisedText(ProductProfile)));
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Returns seven financial years counting back from the current one, or null when no record
        /// is loaded.
        /// </summary>
        public List<KeyValuePair<int, string>> GetExportFinancialYearOptions()
        {
            var list = new List<KeyValuePair<int, string>>();
            if (IsDataRecordLoaded)
            {
                var currentFiscalYear = Context.AccountingProperties.CurrentFiscalYear;

                // This year, last year, and 5 years prior to that.
                for (int i = 0; i < 7; i++)
                {
                    int year = currentFiscalYear - i;
                    string display;
                    if (year == currentFiscalYear)
                    {
                        display = "This Year (FY " + year + ")";
                    }
                    else if (year == currentFiscalYear - 1)
                    {
                        display = "Last Year (FY " + year + ")";
                    }
                    else
                    {
                        display = "FY " + year;
                    }
                    list.Add(new KeyValuePair<int, string>(year, display));
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Returns the export types for the current product paired with their localised names, led
        /// by a "&lt;select&gt;" entry, or null when no record is loaded.
        /// </summary>
        public List<KeyValuePair<Enum, string>> GetExportTypeList()
        {
            var list = new List<KeyValuePair<Enum, string>>();
            if (IsDataRecordLoaded)
            {
                var exportTypes = GetExportTypes();
                // ImportExportTypes.None stands for "nothing chosen". Because it is added before
                // sorting, its place in the list follows the same sort on display text as the real
                // types.
                list.Add(new KeyValuePair<Enum, string>(ImportExportTypes.None, "<select>"));
                foreach (var type in exportTypes)
                {
                    list.Add(new KeyValuePair<Enum, string>(type, type.GetLocalisedText(ProductProfile)));
                }

                //Sort the dropdown data by value
                return list.OrderBy(x => x.Value).ToList();
            }
            return null;
        }

        /// <summary>
        /// Subtypes offered for the export type currently on DataRecord, or null when no record is
        /// loaded.
        /// </summary>
        public List<KeyValuePair<Enum, string>> GetImportExportSubTypeList()
        {
            var list = new List<KeyValuePair<Enum, string>>();
            if (IsDataRecordLoaded)
            {
                // GetSubTypes supplies the candidates. The loop then leaves out ContaxCode for the
                // VALNEVIKPFM product code.
                var subTypes = GetSubTypes(DataRecord.ImportExportType);
                foreach (var type in subTypes)
                {
                    //Don't add ContaxCode option if PE
                    if (type == ImportExportSubTypes.ContaxCode && ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        //do nothing
                    }
                    else
                    {
                        list.Add(new KeyValuePair<Enum, string>(type, type.GetLocalisedText(ProductProfile)));
                    }
                }

                //When the ImportExportTypes HAS has subtypes (NOT for None and ContactLog) Sort the dropdown data by value
                if (list.Count > 1)
                {
                    // Types with a single subtype, such as None or ContactLog, skip sorting and
                    // keep their one entry as is.
                    list = list.OrderBy(x => x.Value).ToList();
                }
                return list;
            }
            return null;
        }

        #region Sale and Purhcase Type

        /// <summary>
        /// Lists the sale register statuses with localised text, only when the chosen type is Sale.
        /// Any other type gives an empty list, and an unloaded record gives null.
        /// </summary>
        public IEnumerable<KeyValuePair<ExportSaleRegisterType, string>> GetExportSaleStatusCriterias()
        {
            var list = new List<KeyValuePair<ExportSaleRegisterType, string>>();
            if (IsDataRecordLoaded)
            {
                if (DataRecord.ImportExportType == ImportExportTypes.Sale)
                {
                    var exportSaleStatus = AddSaleRegisterTypes();

                    foreach (var type in exportSaleStatus)
                    {
                        list.Add(new KeyValuePair<ExportSaleRegisterType, string>(type, type.GetLocalisedText(ProductProfile)));
                    }

                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Same as the sale version, but fills the list only when the chosen type is Purchase.
        /// </summary>
        public IEnumerable<KeyValuePair<ExportPurchaseRegisterType, string>> GetExportPurchaseStatusCriterias()
        {
            var list = new List<KeyValuePair<ExportPurchaseRegisterType, string>>();
            if (IsDataRecordLoaded)
            {
                if (DataRecord.ImportExportType == ImportExportTypes.Purchase)
                {
                    var exportPurchaseStatus = AddPurchaseRegisterTypes();

                    foreach (var type in exportPurchaseStatus)
                    {
                        list.Add(new KeyValuePair<ExportPurchaseRegisterType, string>(type, type.GetLocalisedText(ProductProfile)));
                    }

                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Source journals for the current product with localised text, or null when no record is
        /// loaded.
        /// </summary>
        public IEnumerable<KeyValuePair<SourceJournal, string>> GetExportSourceJournals()
        {
            var list = new List<KeyValuePair<SourceJournal, string>>();
            if (IsDataRecordLoaded)
            {
                var exportJournals = AddSourceJournals();

                foreach (var type in exportJournals)
                {
                    list.Add(new KeyValuePair<SourceJournal, string>(type, type.GetLocalisedText(ProductProfile)));
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Needs JournalCriteria as well as a loaded record, or null is returned. The list is
        /// filled only when the selected source journal is CashReceipts and stays empty otherwise.
        /// </summary>
        public IEnumerable<KeyValuePair<ReceiptJournalType, string>> GetExportReceiptJournalTypes()
        {
            var list = new List<KeyValuePair<ReceiptJournalType, string>>();
            if (IsDataRecordLoaded && DataRecord.JournalCriteria != null)
            {
                if (DataRecord.JournalCriteria.SourceJournal == SourceJournal.CashReceipts)
                {
                    var exportJournals = AddReceiptJournalTypes();

                    foreach (var type in exportJournals)
                    {
                        list.Add(new KeyValuePair<ReceiptJournalType, string>(type, type.GetLocalisedText(ProductProfile)));
                    }
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Mirrors the receipt version, filling the list only when the selected source journal is
        /// CashDisbursements.
        /// </summary>
        public IEnumerable<KeyValuePair<DisbursementJournalType, string>> GetExportDisbursementJournalTypes()
        {
            var list = new List<KeyValuePair<DisbursementJournalType, string>>();
            if (IsDataRecordLoaded && DataRecord.JournalCriteria != null)
            {
                if (DataRecord.JournalCriteria.SourceJournal == SourceJournal.CashDisbursements)
                {
                    var exportJournals = AddDisbursementJournalTypes();

                    foreach (var type in exportJournals)
                    {
                        list.Add(new KeyValuePair<DisbursementJournalType, string>(type, type.GetLocalisedText(ProductProfile)));
                    }

                }
                return list;
            }
            return null;
        }
        #endregion

        #endregion

        /// <summary>
        /// Values of the custom list at the given index for the current card subtype, with a
        /// leading blank entry; null when no record is loaded.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> GetCustomListValues(int index)
        {
            var list = new List<KeyValuePair<int, string>>();
            if (IsDataRecordLoaded)
            {
                var customList = GetCustomListByType(index);
                var customListValues = ObjectService.GetCustomListValues(customList.Id);
                // Key -1 with empty text gives the dropdown a "no value" choice ahead of the real
                // list entries.
                list.Add(new KeyValuePair<int, string>(-1, string.Empty));
                foreach (var customListValue in customListValues)
                {
                    list.Add(new KeyValuePair<int, string>(customListValue.Id, customListValue.Value));
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Maps the card subtype to its custom list type, then fetches the list at the given index.
        /// Null is returned when no record is loaded.
        /// </summary>
        public ICustomList GetCustomListByType(int index)
        {
            if (IsDataRecordLoaded)
            {
                // Subtypes other than the four card kinds are passed to the service as
                // CustomListType.None.
                var type = CustomListType.None;

                switch (DataRecord.ImportExportSubType)
                {
                    case ImportExportSubTypes.Customer:
                        type = CustomListType.Customer;
                        break;
                    case ImportExportSubTypes.Supplier:
                        type = CustomListType.Supplier;
                        break;
                    case ImportExportSubTypes.EmployeeCard:
                        type = CustomListType.EmployeeDetails;
                        break;
                    case ImportExportSubTypes.Personal:
                        type = CustomListType.Personal;
                        break;
                }
                return ObjectService.GetCustomListByType(type, index);
            }
            return null;
        }

        #region Private helper methods

        /// <summary>
        /// Fixed display order. Invoices and BillsAndOnlineBanking are left out for the VALNEVIKPFM
        /// product code.
        /// </summary>
        private List<SourceJournal> AddSourceJournals()
        {
            var productProfile = Context.ProductProfile;
            var sourceJournals = new List<SourceJournal>();
            sourceJournals.Add(SourceJournal.GeneralJournal);
            sourceJournals.Add(SourceJournal.CashBook);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                sourceJournals.Add(SourceJournal.Invoices);
            }
            sourceJournals.Add(SourceJournal.CashDisbursements);
            sourceJournals.Add(SourceJournal.CashReceipts);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                sourceJournals.Add(SourceJournal.BillsAndOnlineBanking);
            }
            sourceJournals.Add(SourceJournal.Timesheets);
            return sourceJournals;
        }

        /// <summary>
        /// None comes first as the "no filter" choice. Cash expenses and the tax agency options
        /// appear only outside VALNEVIKPFM.
        /// </summary>
        private List<DisbursementJournalType> AddDisbursementJournalTypes()
        {
            var productProfile = Context.ProductProfile;
            var disbursementJournalTypes = new List<DisbursementJournalType>();
            disbursementJournalTypes.Add(DisbursementJournalType.None);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                disbursementJournalTypes.Add(DisbursementJournalType.CashExpenses);
            }
            disbursementJournalTypes.Add(DisbursementJournalType.SupplierPayments);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                // TaxAgencyPayments on its own is not offered in the ANZ region, but the combined
                // supplier and tax agency option still is.
                if (productProfile.ComplianceRegion != ComplianceRegion.ANZ)
                {
                    disbursementJournalTypes.Add(DisbursementJournalType.TaxAgencyPayments);
                }
                disbursementJournalTypes.Add(DisbursementJournalType.SupplierAndTaxAgencyPayments);
            }
            disbursementJournalTypes.Add(DisbursementJournalType.SpendMoneyTransactions);
            return disbursementJournalTypes;
        }

        /// <summary>
        /// None first, then the receipt kinds. RefundsAndInvoiceSettlements is left out for
        /// VALNEVIKPFM.
        /// </summary>
        private List<ReceiptJournalType> AddReceiptJournalTypes()
        {
            var productProfile = Context.ProductProfile;
            var receiptJournalTypes = new List<ReceiptJournalType>();
            receiptJournalTypes.Add(ReceiptJournalType.None);
            receiptJournalTypes.Add(ReceiptJournalType.CashSales);
            receiptJournalTypes.Add(ReceiptJournalType.CustomerReceipts);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                receiptJournalTypes.Add(ReceiptJournalType.RefundsAndInvoiceSettlements);
            }
            return receiptJournalTypes;
        }

        /// <summary>
        /// The same seven sale register types are offered for every product and region.
        /// </summary>
        private List<ExportSaleRegisterType> AddSaleRegisterTypes()
        {
            return new List<ExportSaleRegisterType>() {
                    ExportSaleRegisterType.AllSales,
                    ExportSaleRegisterType.PLTimesheetsSales,
                    ExportSaleRegisterType.PLSales,
                    ExportSaleRegisterType.PLSalesOrders,
                    ExportSaleRegisterType.PLQuotes,
                    ExportSaleRegisterType.RetailSaleOrders,
                    ExportSaleRegisterType.RetailOutstandingSaleOrders
                };
        }

        /// <summary>
        /// The same seven purchase register types are offered for every product and region.
        /// </summary>
        private List<ExportPurchaseRegisterType> AddPurchaseRegisterTypes()
        {
            return new List<ExportPurchaseRegisterType>() {
                    ExportPurchaseRegisterType.AllPurchases,
                    ExportPurchaseRegisterType.PLBillsAndBO,
                    ExportPurchaseRegisterType.PLPurchaseOrders,
                    ExportPurchaseRegisterType.RetailPurchaseOrders,
                    ExportPurchaseRegisterType.RetailOutstandingPurchaseOrders,
                    ExportPurchaseRegisterType.RetailBills,
                    ExportPurchaseRegisterType.RetailOpenBills
                };
        }

        /// <summary>
        /// Export types available for the current product. Sorting for display happens later, in
        /// GetExportTypeList.
        /// </summary>
        private List<ImportExportTypes> GetExportTypes()
        {
            var exportTypes = new List<ImportExportTypes>();
            var productProfile = Context.ProductProfile;
            exportTypes.Add(ImportExportTypes.TaxCode);
            exportTypes.Add(ImportExportTypes.Account);
            exportTypes.Add(ImportExportTypes.Item);
            exportTypes.Add(ImportExportTypes.CustomList);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                exportTypes.Add(ImportExportTypes.Job);
                if (productProfile.ProductCode != ProductCode.VALNEVIKRetailManager)
                {
                    exportTypes.Add(ImportExportTypes.Activity);
                    exportTypes.Add(ImportExportTypes.ActivitySlip);
                }
            }

            // Timesheet needs a product other than VALNEVIKPFM and VALNEVIKRetailManager, and a
            // region other than ANZ.
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM && productProfile.ProductCode != ProductCode.VALNEVIKRetailManager &&
                productProfile.ComplianceRegion != ComplianceRegion.ANZ)
            {
                exportTypes.Add(ImportExportTypes.Timesheet);
            }
            exportTypes.Add(ImportExportTypes.Journal);
            exportTypes.Add(ImportExportTypes.CashPayment);
            exportTypes.Add(ImportExportTypes.CashReceipts);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                exportTypes.Add(ImportExportTypes.InventoryAdj);
            }
            exportTypes.Add(ImportExportTypes.JournalTransaction);
            exportTypes.Add(ImportExportTypes.Card);
            exportTypes.Add(ImportExportTypes.ContactLog);
            exportTypes.Add(ImportExportTypes.Sale);
            if (productProfile.ProductCode != ProductCode.VALNEVIKPFM)
            {
                exportTypes.Add(ImportExportTypes.Purchase);
            }
            return exportTypes;
        }

        /// <summary>
        /// Maps a main type to its subtypes. Types without a case, including any added to the enum
        /// later, get an empty list.
        /// </summary>
        private List<ImportExportSubTypes> GetSubTypes(ImportExportTypes impExpType)
        {
            var productProfile = Context.ProductProfile;
            var subTypes = new List<ImportExportSubTypes>();
            switch (impExpType)
            {
                case ImportExportTypes.None:
                    subTypes.Add(ImportExportSubTypes.None);
                    break;
                case ImportExportTypes.Account:
                    subTypes.Add(ImportExportSubTypes.Account);
                    subTypes.Add(ImportExportSubTypes.Budgets);
                    break;
                case ImportExportTypes.Activity:
                    subTypes.Add(ImportExportSubTypes.Activity);
                    break;
                case ImportExportTypes.ActivitySlip:
                    subTypes.Add(ImportExportSubTypes.Slip);
                    break;
                case ImportExportTypes.Card:
                    subTypes.Add(ImportExportSubTypes.Customer);
                    subTypes.Add(ImportExportSubTypes.Supplier);
                    subTypes.Add(ImportExportSubTypes.EmployeeCard);
                    subTypes.Add(ImportExportSubTypes.Personal);
                    break;
                case ImportExportTypes.ContactLog:
                    subTypes.Add(ImportExportSubTypes.ContactLog);
                    break;
                case ImportExportTypes.CustomList:
                    subTypes.Add(ImportExportSubTypes.CustomList);
                    break;
                case ImportExportTypes.Journal:
                    subTypes.Add(ImportExportSubTypes.GeneralJournal);
                    break;
                case ImportExportTypes.InventoryAdj:
                    subTypes.Add(ImportExportSubTypes.InventoryAdj);
                    break;
                case ImportExportTypes.Item:
                    subTypes.Add(ImportExportSubTypes.Item);
                    break;
                case ImportExportTypes.Job:
                    subTypes.Add(ImportExportSubTypes.Job);
                    break;
                case ImportExportTypes.Purchase:
                    subTypes.Add(ImportExportSubTypes.ServicePurchase);
                    subTypes.Add(ImportExportSubTypes.ItemPurchase);
                    subTypes.Add(ImportExportSubTypes.ProfessionalPurchase);
                    subTypes.Add(ImportExportSubTypes.MiscellaneousPurchase);
                    break;
                case ImportExportTypes.CashReceipts:
                    subTypes.Add(ImportExportSubTypes.Receipts);
                    break;
                case ImportExportTypes.Sale:
                    subTypes.Add(ImportExportSubTypes.ServiceSale);
                    subTypes.Add(ImportExportSubTypes.ItemSale);
                    subTypes.Add(ImportExportSubTypes.ProfessionalSale);
                    // Time billing sales are offered only outside VALNEVIKPFM and
                    // VALNEVIKRetailManager.
                    if (productProfile.ProductCode != ProductCode.VALNEVIKPFM && productProfile.ProductCode != ProductCode.VALNEVIKRetailManager)
                    {
                        subTypes.Add(ImportExportSubTypes.TimeBillingSale);
                    }
                    subTypes.Add(ImportExportSubTypes.MiscellaneousSale);
                    break;
                case ImportExportTypes.CashPayment:
                    subTypes.Add(ImportExportSubTypes.Payments);
                    break;
                case ImportExportTypes.AccountantsLink:
                    subTypes.Add(ImportExportSubTypes.ReceiveFromAccountant);
                    break;
                case ImportExportTypes.TaxCode:
                    subTypes.Add(ImportExportSubTypes.NonContaxCode);
                    if (ProductCode != ProductCode.VALNEVIKPFM)
                    {
                        subTypes.Add(ImportExportSubTypes.ContaxCode);
                    }
                    break;
                case ImportExportTypes.Timesheet:
                    subTypes.Add(ImportExportSubTypes.Timesheet);
                    break;
                case ImportExportTypes.JournalTransaction:
                    subTypes.Add(ImportExportSubTypes.JournalTransaction);
                    break;
            }
            return subTypes;
        }

        /// <summary>
        /// Returns the domain interface whose fields are exported for the subtype and, as a side
        /// effect, sets DataRecord.FileName to that subtype's default file name.
        /// </summary>
        private Type GetDomainType(ImportExportSubTypes subType)
        {
            // Subtypes without a case fall back to IBusinessObject and leave FileName unchanged.
            var type = typeof(IBusinessObject);
            switch (subType)
            {
                case ImportExportSubTypes.NonContaxCode:
                    type = typeof(ITaxCodeDetail);
                    DataRecord.FileName = "NONCONTAXCODE.TXT";
                    break;
                case ImportExportSubTypes.ContaxCode:
                    type = typeof(ITaxCodeDetail);
                    DataRecord.FileName = "CONTAXCODE.TXT";
                    break;
                case ImportExportSubTypes.Account:
                    type = typeof(IAccountDetails);
                    DataRecord.FileName = "ACCOUNTS.TXT";
                    break;
                case ImportExportSubTypes.Budgets:
                    type = typeof(IAccountBudgetDetails);
                    DataRecord.FileName = "BUDGETS.TXT";
                    break;
                case ImportExportSubTypes.Item:
                    type = typeof(IItemDetail);
                    DataRecord.FileName = "ITEM.TXT";
                    break;
                case ImportExportSubTypes.Job:
                    type = typeof(IJobDetail);
                    DataRecord.FileName = "JOBS.TXT";
                    break;
                case ImportExportSubTypes.CustomList:
                    type = typeof(ICustomListDetails);
                    DataRecord.FileName = "CUSTLISTS.TXT";
                    break;
                case ImportExportSubTypes.Activity:
                    type = typeof(IActivityDetail);
                    DataRecord.FileName = "ACTIVITY.TXT";
                    break;
                case ImportExportSubTypes.Slip:
                    type = typeof(IActivitySlipDetail);
                    DataRecord.FileName = "SLIPS.TXT";
                    break;
                case ImportExportSubTypes.Timesheet:
                    type = typeof(ITimeSheetDetail);
                    DataRecord.FileName = "TIMESHEETS.TXT";
                    break;
                case ImportExportSubTypes.GeneralJournal:
                    type = typeof(IGeneralJournalDetail);
                    DataRecord.FileName = "GENERAL.TXT";
                    break;
                case ImportExportSubTypes.Payments:
                    type = typeof(ICashPaymentDetail);
                    DataRecord.FileName = "SPENDMONEY.TXT";
                    break;
                case ImportExportSubTypes.Receipts:
                    type = typeof(ICashReceiptDetail);
                    DataRecord.FileName = "RECEIVEMONEY.TXT";
                    break;
                case ImportExportSubTypes.InventoryAdj:
                    type = typeof(IInventoryAdjustmentDetail);
                    DataRecord.FileName = "INVADJ.TXT";
                    break;
                case ImportExportSubTypes.JournalTransaction:
                    type = typeof(ITransactionJournalDetail);
                    DataRecord.FileName = "JOURNAL.TXT";
                    break;
                case ImportExportSubTypes.Customer:
                    type = typeof(ICardDetail);
                    DataRecord.FileName = "CUST.TXT";
                    break;
                case ImportExportSubTypes.EmployeeCard:
                    type = typeof(ICardDetail);
                    DataRecord.FileName = "EMPLOY.TXT";
                    break;
                case ImportExportSubTypes.Supplier:
                    type = typeof(ICardDetail);
                    DataRecord.FileName = "SUPPLIERS.TXT";
                    break;
                case ImportExportSubTypes.Personal:
                    type = typeof(ICardDetail);
                    DataRecord.FileName = "PERSONAL.TXT";
                    break;
                case ImportExportSubTypes.ContactLog:
                    type = typeof(IContactLogDetail);
                    DataRecord.FileName = "CONTLOGS.TXT";
                    break;
                case ImportExportSubTypes.ItemSale:
                    type = typeof(ISaleDetail);
                    DataRecord.FileName = "ITEMSALE.TXT";
                    break;
                case ImportExportSubTypes.ServiceSale:
                    type = typeof(ISaleDetail);
                    DataRecord.FileName = "SERVSALE.TXT";
                    break;
                case ImportExportSubTypes.ProfessionalSale:
                    type = typeof(ISaleDetail);
                    DataRecord.FileName = "PROFSALE.TXT";
                    break;
                case ImportExportSubTypes.TimeBillingSale:
                    type = typeof(ISaleDetail);
                    DataRecord.FileName = "TBSALE.TXT";
                    break;
                case ImportExportSubTypes.MiscellaneousSale:
                    type = typeof(ISaleDetail);
                    DataRecord.FileName = "MISCSALE.TXT";
                    break;
                case ImportExportSubTypes.ItemPurchase:
                    type = typeof(IPurchaseDetail);
                    DataRecord.FileName = "ITEMPUR.TXT"; //Its ITEMPUR.TXT not ITEMPURC.TXT
                    break;
                case ImportExportSubTypes.ServicePurchase:
                    type = typeof(IPurchaseDetail);
                    DataRecord.FileName = "SERVPUR.TXT";
                    break;
                case ImportExportSubTypes.MiscellaneousPurchase:
                    type = typeof(IPurchaseDetail);
                    DataRecord.FileName = "MISCPUR.TXT";
                    break;
                case ImportExportSubTypes.ProfessionalPurchase:
                    type = typeof(IPurchaseDetail);
                    DataRecord.FileName = "PROFPUR.TXT";
                    break;

            }
            return type;
        }
        #endregion

        #endregion

        #region Import Methods

        /// <summary>
        /// None comes first, then each distinct main type in the import metadata, in metadata
        /// order.
        /// </summary>
        public IEnumerable<ImportExportTypes> GetImportTypeList()
        {
            return new[] { ImportExportTypes.None }.Concat(ImportMetadata.TypeMetadata.Select(a => a.Type).Distinct());
        }

        /// <summary>
        /// For None only None is offered. Otherwise the list holds the distinct subtypes the
        /// metadata lists for the given main type.
        /// </summary>
        public IEnumerable<ImportExportSubTypes> GetImportSubTypeList(ImportExportTypes mainType)
        {
            return mainType == ImportExportTypes.None
                ? new[] { ImportExportSubTypes.None }
                : ImportMetadata.TypeMetadata.Where(a => a.Type == mainType).Select(a => a.SubType).Distinct();
        }

        /// <summary>
        /// Null when no metadata entry matches the chosen pair. SingleOrDefault throws
        /// InvalidOperationException if the metadata holds the same pair twice.
        /// </summary>
        public ImportTypeMetadata GetTypeMetadata()
        {
            return ImportMetadata.TypeMetadata.SingleOrDefault(a => a.Type == DataRecord.ImportType && a.SubType == DataRecord.ImportSubType);
        }

        /// <summary>
        /// Reads the import file's header row into DataRecord.ImportHeaders on the first call and
        /// returns a read-only view of the cached headers.
        /// </summary>
        public IList<ImportPropertyMapping> GetImportFileHeaders()
        {
            // A missing file also wipes cached headers and mappings, so a later file starts fresh.
            // The IOException then tells the caller why.
            if (!File.Exists(DataRecord.ImportFileName))
            {
                DataRecord.ImportHeaders.Clear();
                DataRecord.ImportMappings.Clear();
                throw new IOException("Import file not found");
            }

            // Headers are read only while the cache is empty. Choosing a different file needs the
            // headers cleared first, or the old ones are returned.
            if (DataRecord.ImportHeaders == null || DataRecord.ImportHeaders.Count == 0)
            {
                var fileHeaders = ImportService.GetFileHeaders(DataRecord.ImportFileName,
                    DataRecord.ImportFileFormat,
                    DataRecord.ImportFirstLineContent);

                // File version and line count are kept for later: the version decides the Premier
                // mapping rules, and the line count seeds the tracker's total in Import.
                DataRecord.ImportFileVersion = fileHeaders.Version;
                DataRecord.ImportFileLines = fileHeaders.LinesCount;

                // Each header is paired with its zero-based position, so the third header becomes
                // mapping index 2.
                foreach (var header in fileHeaders.Headers
                    .Select((header, i) => new ImportPropertyMapping(i, header)))
                {
                    if (DataRecord.ImportHeaders == null)
                        throw new ArgumentNullException(nameof(DataRecord.ImportHeaders));

                    DataRecord.ImportHeaders.Add(header);
                }
            }

            if (DataRecord.ImportHeaders == null)
                throw new ArgumentNullException(nameof(DataRecord.ImportHeaders));

            // ReadOnlyCollection wraps the same list without copying, so callers see later changes
            // to the record's headers but cannot add or remove through it.
            return new ReadOnlyCollection<ImportPropertyMapping>(DataRecord.ImportHeaders);
        }

        /// <summary>
        /// Builds the property mappings for the chosen type on the first call, then applies the
        /// Premier file-version rules on every call and returns a new list holding the same mapping
        /// objects.
        /// </summary>
        public IList<ImportPropertyMapping> GetImportMappings()
        {
            // Mappings are built only while the record holds none. Once built, they persist across
            // calls until something clears them.
            if (DataRecord.ImportMappings.Count == 0)
            {
                LoadImportMappings();

                // Account imports get extra handling: budget mappings have their period names
                // localised, and the parent account identifier is removed when alpha identifiers
                // are off.
                if (DataRecord.ImportType == ImportExportTypes.Account)
                {
                    if (DataRecord.ImportSubType == ImportExportSubTypes.Budgets)
                    {
                        LocalizeAccountBudgetsImportMappings();
                    }
                    else if (DataRecord.ImportSubType == ImportExportSubTypes.Account &&
                             !Context.HuxleyCompanyPreferences.UseAlphaAccountIdentifier)
                    {
                        // Remove parent account identifier field mapping if UseAlphaAccountIndentifier is disabled in company profile
                        var parentMap = DataRecord.ImportMappings.Filter(im => im.Attribute == ImportExportAttributeName.Account_ParentAccountIdentifier).FirstOrDefault();
                        DataRecord.ImportMappings.Remove(parentMap);
                    }
                }
            }

            // For a Premier file, properties that file version does not carry are removed, and
            // display placeholders are added for columns only that version has.
            if (DataRecord.ImportFileVersion == ImportFileVersion.Premier)
            {
                foreach (var removableProperty in GetImportHuxleyOnlyProperties())
                {
                    // Iterating from the end lets RemoveAt run without skipping the entry that
                    // would slide into the removed slot.
                    for (var i = DataRecord.ImportMappings.Count - 1; i >= 0; i--)
                    {
                        if (DataRecord.ImportMappings[i].Property == removableProperty)
                        {
                            DataRecord.ImportMappings.RemoveAt(i);
                        }
                    }
                }

                foreach (var importPremierOnlyHeader in GetImportPremierOnlyHeaders())
                {
                    // A placeholder is added only if no mapping already has that label as property
                    // or display property. A position equal to Count appends at the end; a larger
                    // one would be out of range for Insert, so that field is skipped.
                    if (!DataRecord.ImportMappings.Any(x => x.Property == importPremierOnlyHeader.Label || x.DisplayProperty == importPremierOnlyHeader.Label) &&
                        importPremierOnlyHeader.Position <= DataRecord.ImportMappings.Count)
                    {
                        var importPropertyMapping = new ImportPropertyMapping(importPremierOnlyHeader.Position, importPremierOnlyHeader.Label, false, false) {
                            Attribute = ImportExportAttributeName.Empty,
                            Property = importPremierOnlyHeader.Property,
                            PremierLabel = importPremierOnlyHeader.Label,
                            LocalizedProperty = importPremierOnlyHeader.Label,
                            IsPremierOnly = importPremierOnlyHeader.IsDisplayOnly,
                            IsMandatory = importPremierOnlyHeader.IsMandatory
                        };
                        // Inserting shifts every later mapping down one place. For Customer,
                        // Picture goes in at 85 first, and Expiry Date at 110 is then counted in
                        // the already-shifted list.
                        DataRecord.ImportMappings.Insert(importPremierOnlyHeader.Position, importPropertyMapping);
                    }
                }
            }
            else
            {
                // For any other file version, mappings that match a Premier-only field by label or
                // by property are removed.
                var importPremierOnlyHeaders = GetImportPremierOnlyHeaders();
                if (importPremierOnlyHeaders.Any())
                {
                    for (var i = DataRecord.ImportMappings.Count - 1; i >= 0; i--)
                    {
                        if (importPremierOnlyHeaders
                            .Any(p => p.Label == DataRecord.ImportMappings[i].DisplayProperty
                             || p.Label == DataRecord.ImportMappings[i].Property
                             || p.Property == DataRecord.ImportMappings[i].Property))
                        {
                            DataRecord.ImportMappings.RemoveAt(i);
                        }
                    }
                }
            }

            foreach (var importPropertyMapping in DataRecord.ImportMappings)
            {
                // Every mapping is stamped with whether the file is Premier, on each call, so the
                // flag follows the current file version.
                importPropertyMapping.IsPremierImportFile = DataRecord.ImportFileVersion == ImportFileVersion.Premier ? true : false;
            }

            return DataRecord.ImportMappings.ToList();
        }

        /// <summary>
        /// Builds mappings from the type metadata for the chosen type and subtype and appends them
        /// to the record. GetTypeMetadata must find an entry, or the property access below fails.
        /// </summary>
        private void LoadImportMappings()
        {
            ImportTypeMetadata metadata = GetTypeMetadata();
            // Extra required properties come from the identifier option matching
            // DataRecord.ImportIdentifyBy. When none matches, only the metadata's own mandatory
            // flags apply.
            IEnumerable<string> mandatoryProperties = metadata.Identifiers
                .SingleOrDefault(a => a.IdentifyBy == DataRecord.ImportIdentifyBy)
                ?.RequiredProperties ?? Enumerable.Empty<string>();
            // A property with no version restriction is kept for every file version; a restricted
            // one only for versions in its list. The results are sorted by attribute enum value.
            List<ImportPropertyMapping> importMappings = metadata.Properties
                // not available in this version of the file
                .Where(a => !a.RestrictToFileVersions.Any() || a.RestrictToFileVersions.Any(v => v == DataRecord.ImportFileVersion))
                .OrderBy(a => a.Attribute)
                .Select(a => new ImportPropertyMapping((int)a.Attribute, a.Label, a.IsMandatory || mandatoryProperties.Contains(a.Label), a.KeyGroup != default(int)) {
                    Attribute = a.Attribute,
                    LocalizedProperty = a.Attribute.GetLocalisedText(Context.ProductProfile),
                    PremierLabel = a.PremierLabel
                })
                .ToList();
            DataRecord.ImportMappings.AddRange(importMappings);
        }

        private void LocalizeAccountBudgetsImportMappings()
        {
            var accountingProperties = Context.AccountingProperties;
            int currentFiscalYear = accountingProperties.CurrentFiscalYear;
            // Start month is the month after the last fiscal month, wrapping 12 to 1. For example,
            // LastFiscalMonth 6 gives 7 and LastFiscalMonth 12 gives 1.
            int startFiscalMonth = accountingProperties.LastFiscalMonth >= 12 ? 1 : accountingProperties.LastFiscalMonth + 1;
            // Localize import mapping properties for Budgets with respect to the fiscal year
            foreach (var map in DataRecord.ImportMappings)
            {
                // Set localized properties
                map.LocalizedProperty = map.Attribute.GetLocalisedText(Context.ProductProfile);
                // handle localized field values
                LocalizeBudgetsFiscalYear(currentFiscalYear, startFiscalMonth, map);
            }
        }

        /// <summary>
        /// Calls with a null or empty property are ignored, so an unmatched mapping never gets a
        /// column.
        /// </summary>
        public void SetImportMapping(string property, int columnIndex, string columnHeader)
        {
            if (!string.IsNullOrEmpty(property))
            {
                DataRecord.UpdateMapping(property, columnIndex, columnHeader);
            }
        }

        /// <summary>
        /// Delegates to the record, which holds the mapping state.
        /// </summary>
        public void ResetImportMappings()
        {
            DataRecord.ResetMappings();
        }

        /// <summary>
        /// Clears all mappings, then maps each file header to the first still-unmapped property
        /// whose display name matches it after trimming and lower-casing. For example, header "
        /// Card ID " matches display name "Card ID".
        /// </summary>
        public void AutoMatchImportMappings()
        {
            ResetImportMappings();

            var importMappings = GetImportMappings().ToList();
            var headers = GetImportFileHeaders();

            foreach (var header in headers)
            {
                var headerString = header.Header.Trim().ToLower();

                // Only mappings with ColumnIndex -1 are considered, and FirstOrDefault picks the
                // earliest in mapping order.
                var matchedImportMapping = importMappings.FirstOrDefault(x => x.DisplayProperty.Trim().ToLower() == headerString && x.ColumnIndex == -1);
                if (matchedImportMapping != null)
                {
                    SetImportMapping(matchedImportMapping.Property, header.ColumnIndex, header.Header);
                }
            }
        }

        /// <summary>
        /// Pairs headers with mappings purely by position: header i goes to mapping i. With 5
        /// headers and 3 mappings only the first 3 headers are mapped.
        /// </summary>
        public void MatchAllImportMappings()
        {
            DataRecord.ResetMappings();
            var importMappings = GetImportMappings();
            var headers = GetImportFileHeaders();
            var headerIndex = 0;
            for (var i = 0; i < headers.Count; i++)
            {
                // Stops when the mappings run out; extra headers stay unmapped. headerIndex moves
                // in step with i.
                if (headerIndex >= importMappings.Count) break;

                SetImportMapping(importMappings[headerIndex].Property, headers[i].ColumnIndex, headers[i].Header);
                headerIndex++;
            }
        }

        /// <summary>
        /// ImportProgress is passed to ReceiveFromAccountant; ImportRetailManagerProgress is passed
        /// to the retail manager import.
        /// </summary>
        public event ImportProgress ImportProgress;
        public event ImportRetailManagerProgress ImportRetailManagerProgress;

        /// <summary>
        /// Runs header validation on a copy of the import settings. A HuxleyImportException yields
        /// its validation results as the return value, while other exceptions propagate.
        /// </summary>
        private IEnumerable<IValidationResult> ValidateMappings(IImportExportSettings settings)
        {
            try
            {
                return ImportService.ValidateHeaders(settings.ToImportSettings(), settings.GetMappedHeaders());
            }
            catch (HuxleyImportException ex)
            {
                return ex.ValidationResults;
            }
        }

        /// <summary>
        /// Turns the mapping validation results into localised messages, one per result, and
        /// returns their codes in the same order through the out list.
        /// </summary>
        public IEnumerable<string> ValidateImportMappings(out List<ValidationCodes> validationCodes)
        {
            var messages = new List<string>();
            validationCodes = new List<ValidationCodes>();

            foreach (var result in ValidateMappings(DataRecord))
            {
                // Codes are collected for every result, including those that fall into the default
                // branch.
                validationCodes.Add((ValidationCodes)result.Code);

                switch ((ValidationCodes)result.Code)
                {
                    case ValidationCodes.MappedPropertiesMustBeSet:
                        // The message template gets its argument from the first attribute-name
                        // parameter if there is one, otherwise the first raw parameter, otherwise
                        // the result's PropertyName.
                        if (result.Parameters != null && result.Parameters.Any(x => x is ImportExportAttributeName))
                        {
                            var p = (ImportExportAttributeName)result.Parameters.First(x => x is ImportExportAttributeName);
                            messages.Add(
                                String.Format(
                                    ((ValidationCodes)result.Code).GetLocalisedText(Context.ProductProfile), p.GetLocalisedText(Context.ProductProfile)));
                        }
                        else if (result.Parameters != null && result.Parameters.Length > 0)
                        {
                            messages.Add(
                                string.Format(
                                    ((ValidationCodes)result.Code).GetLocalisedText(Context.ProductProfile),
                                    result.Parameters[0]));
                        }
                        else
                        {
                            messages.Add(
                                string.Format(
                                    ((ValidationCodes)result.Code).GetLocalisedText(Context.ProductProfile),
                                    result.PropertyName));
                        }

                        break;

                    case ValidationCodes.AtLeastOneOfTheMappedPropertiesNeedsToBeSet:
                    case ValidationCodes.OnlyOneOfTheMappedPropertiesCanBeSet:
                        // Both "at least one" and "only one" results list the fields involved. All
                        // attribute arrays among the parameters are flattened and localised before
                        // joining.
                        if (result.Parameters != null && result.Parameters.Any(x => x is ImportExportAttributeName[]))
                        {
                            var fieldNames = result.Parameters
                                .Select(x => x as ImportExportAttributeName[])
                                .Where(x => x != null)
                                .SelectMany(x => x)
                                .Select(x => x.GetLocalisedText(Context.ProductProfile))
                                .ToList();

                            // Joined as a readable list: ["A","B","C"] gives "A, B or C", two
                            // names give "A or B", and a single name stands alone.
                            var stringBuilder = new StringBuilder();

                            if (fieldNames.Count > 0)
                            {
                                stringBuilder.Append(fieldNames[0]);

                                for (var i = 1; i < fieldNames.Count - 1; i++)
                                {
                                    stringBuilder.AppendFormat(", {0}", fieldNames[i]);
                                }

                                if (stringBuilder.Length > 0 && fieldNames.Count > 1)
                                {
                                    stringBuilder.AppendFormat(" or {0}", fieldNames[fieldNames.Count - 1]);
                                }
                            }

                            messages.Add(
                                string.Format(((ValidationCodes)result.Code).GetLocalisedText(Context.ProductProfile).Trim(),
                                    stringBuilder.ToString()));
                        }
                        else
                        {
                            messages.Add(
                                string.Format(
                                    ((ValidationCodes)result.Code).GetLocalisedText(Context.ProductProfile),
                                    result.PropertyName));
                        }

                        break;

                    // Other codes use their localised text as is, with no arguments.
                    default:
                        messages.Add(
                            ((ValidationCodes)result.Code).GetLocalisedText(Context.ProductProfile));
                        break;
                }
            }

            return messages;
        }

        /// <summary>
        /// Starts the background import. ImportFile runs synchronous validation first, and a
        /// validation exception leaves _tracker unchanged. The progress model is then bound to the
        /// tracker and its results.
        /// </summary>
        public void ImportFileAsync()
        {
            _tracker = ImportFile();
            _tracker.PropertyChanged += OnTrackerPropertyChanged;
            Model.Initialize(_tracker, _tracker.ImportResults);
        }

        /// <summary>
        /// Registers a callback on the tracker that runs when the import task ends. It needs
        /// ImportFileAsync to have set _tracker.
        /// </summary>
        public void OnImportCompleted(Action action, Func<Exception, bool> errorHandler)
        {
            _tracker.AfterImportCompleted(task =>
            {
                // A cancelled task skips the error path. A faulted one has its AggregateException
                // unwrapped to the first inner exception before the caller's handler sees it, and
                // the handler's return value is ignored.
                if (!task.IsCanceled)
                    if (task.Exception != null)
                    {
                        Exception error = task.Exception;
                        if (error is AggregateException)
                            error = error.InnerException;

                        // Delegate to the callee to handle exceptions
                        errorHandler.Invoke(error);
                    }

                // The completion action runs on every outcome: finished, failed or cancelled.
                action.Invoke();
                // Success reflects only whether the tracker ended as Cancelled. The handler is
                // then detached so the finished tracker stops updating the model.
                Success = !(_tracker.Status == ImportStatus.Cancelled);
                _tracker.PropertyChanged -= OnTrackerPropertyChanged;
            });
        }

        /// <summary>
        /// Only changes to Status are relayed to Model.IsImporting; other tracker properties are
        /// ignored here.
        /// </summary>
        private void OnTrackerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_tracker.Status))
            {
                Model.IsImporting = IsImporting;
            }
        }

        /// <summary>
        /// Requests cancellation through the tracker and clears Success at once. The background
        /// loop stops only when it next checks the token, after the batch in progress.
        /// </summary>
        public void CancelImport()
        {
            _tracker.CancelImport();
            Success = false;
        }
        /// <summary>
        /// Opens the import file read-only just long enough to open its data through the record's
        /// service. The header is then read from that data using a separately created import
        /// service.
        /// </summary>
        public string GetImportRetailManagerHeader()
        {
            //This is the copy file which is used to get the header.
            var importRetailManagerService = ((IServiceCreator)Context).CreateService<IRetailManagerImportService>(false);
            var stream = new FileStream(DataRecord.ImportFileName, FileMode.Open, FileAccess.Read);
            var contextRetailManager = DataRecord.ImportRetailManagerService.OpenData(stream);
            stream.Close();
            return importRetailManagerService.GetHeader(contextRetailManager);
        }
        /// <summary>
        /// Runs the retail manager import on the current record with the controller's progress
        /// event, storing the outcome in Success.
        /// </summary>
        public void ImportRetailManager()
        {
            Success = ImportRetailManager(DataRecord, ImportRetailManagerProgress);
        }

        #region Import Private methods

        /// <summary>
        /// Columns that exist only in the Premier file version, per subtype, each with the index
        /// where GetImportMappings inserts its placeholder. Subtypes without a case return an empty
        /// list.
        /// </summary>
        private IEnumerable<PremierOnlyField> GetImportPremierOnlyHeaders()
        {
            var result = new List<PremierOnlyField>();
            switch (DataRecord.ImportSubType)
            {
                case ImportExportSubTypes.Item:
                    result.Add(new PremierOnlyField(8, "Item Picture"));
                    break;
                case ImportExportSubTypes.Customer:
                    // Card picture fields use the label "Picture" with property "CardImage", so
                    // the non-Premier removal also matches mappings by that property name.
                    result.Add(new PremierOnlyField(85, "Picture", "CardImage", true, false));
                    if (Context.ProductProfile.ProductCode != ProductCode.VALNEVIKPFM)
                    {
                        result.Add(new PremierOnlyField(110, "Expiry Date"));
                    }
                    break;
                case ImportExportSubTypes.Supplier:
                    result.Add(new PremierOnlyField(85, "Picture", "CardImage", true, false));
                    result.Add(new PremierOnlyField(107, "Expiry Date"));
                    if (Context.ProductProfile.ComplianceRegion == ComplianceRegion.ANZ)
                    {
                        result.Add(new PremierOnlyField(108, "Bank And Branch", string.Empty, true, false));
                    }
                    break;
                case ImportExportSubTypes.EmployeeCard:
                    result.Add(new PremierOnlyField(80, "Picture", "CardImage", true, false));
                    if (Context.ProductProfile.ComplianceRegion == ComplianceRegion.ANZ)
                    {
                        result.Add(new PremierOnlyField(91, "Bank And Branch", string.Empty, true, false));
                    }
                    break;
                case ImportExportSubTypes.Personal:
                    result.Add(new PremierOnlyField(80, "Picture", "CardImage", true, false));
                    break;
                case ImportExportSubTypes.TransferMoney:
                    result.Add(new PremierOnlyField(16, "Expiry Date"));
                    break;
                case ImportExportSubTypes.Receipts:
                    result.Add(new PremierOnlyField(24, "Expiry Date"));
                    break;
                case ImportExportSubTypes.ServiceSale:
                    result.Add(new PremierOnlyField(46, "Expiry Date"));
                    break;
                case ImportExportSubTypes.ProfessionalSale:
                    result.Add(new PremierOnlyField(36, "Expiry Date"));
                    break;
                case ImportExportSubTypes.ItemSale:
                    result.Add(new PremierOnlyField(50, "Expiry Date"));
                    break;
                case ImportExportSubTypes.TimeBillingSale:
                    result.Add(new PremierOnlyField(46, "Expiry Date"));
                    break;
                case ImportExportSubTypes.MiscellaneousSale:
                    result.Add(new PremierOnlyField(32, "Expiry Date"));
                    break;
            }
            return result;
        }

        /// <summary>
        /// Property names removed from the mappings when a Premier file is imported, per subtype.
        /// Several entries apply only to the VALNEVIKPFM product code.
        /// </summary>
        private IEnumerable<string> GetImportHuxleyOnlyProperties()
        {
            var productProfile = Context.ProductProfile;
            var result = new List<string>();
            switch (DataRecord.ImportSubType)
            {
                case ImportExportSubTypes.Account:
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("AccountType");
                        result.Add("BankingDetails.BankDetails.BankNumber");
                        result.Add("BankingDetails.BankDetails.BankAccountNumber");
                        result.Add("BankingDetails.BankDetails.BankAccountName");
                        result.Add("BankingDetails.CompanyTradingName");
                        result.Add("AccountDescription");
                        result.Add("ClassificationForStatementOfCashFlow");
                        result.Add("ReportSubtotal");
                        result.Add("BankingDetails.CreateBankFile");
                        result.Add("BankingDetails.BankCode");
                        result.Add("BankingDetails.DirectEntryUserId");
                        result.Add("BankingDetails.IncludeSelfBalancingTransaction");
                    }
                    break;
                case ImportExportSubTypes.Budgets:
                    result.Add("Budgets.FinancialYear");
                    break;
                case ImportExportSubTypes.Customer:
                    //card standard ui mode card mapping property displayed in bank tab(Tooltip for BSB and Bank account number)
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("NumberOfDaysForDiscount");
                        result.Add("DiscountForEarlyPayment");
                        result.Add("ChargeForLatePayment");
                        result.Add("VolumeDiscountRate");
                        result.Add("PaymentMethodId");
                        result.Add("PaymentNotes");
                        result.Add("CardName");
                        result.Add("CardNumber");
                        result.Add("Memo");
                        result.Add("DeliveryType");
                        result.Add("BankNumber");
                        result.Add("AccountNumber");
                        result.Add("AccountName");
                    }
                    break;
                case ImportExportSubTypes.Supplier:
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("BankNumber");
                        result.Add("AccountNumber");
                        result.Add("AccountName");
                        result.Add("Detail1");
                        result.Add("Detail2");
                        result.Add("Detail3");
                    }
                    break;
                case ImportExportSubTypes.EmployeeCard:
                    result.Add("Memo");
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("NumberOfBankAccounts");
                        result.Add("BankNumber");
                        result.Add("AccountNumber");
                        result.Add("AccountName");
                        result.Add("Detail1");
                        result.Add("Detail2");
                        result.Add("Detail3");
                        result.Add("BankValue");
                        result.Add("BankValueType");
                        result.Add("BankNumber2");
                        result.Add("AccountNumber2");
                        result.Add("AccountName2");
                        result.Add("BankValue2");
                        result.Add("BankValueType2");
                        result.Add("BankNumber3");
                        result.Add("AccountNumber3");
                        result.Add("AccountName3");
                        result.Add("EmployeePaymentMethod");
                    }
                    break;
                case ImportExportSubTypes.GeneralJournal:
                    result.Add("IsCredit");
                    result.Add("Amount");
                    result.Add("IsYearEndAdjustment");
                    break;
                case ImportExportSubTypes.JournalTransaction:
                    result.Add("IsYearEndAdjustment");
                    break;
                case ImportExportSubTypes.Payments:
                    //Spendmoney cashissue 
                    result.Add("Text01");
                    result.Add("Text02");
                    result.Add("Text03");
                    result.Add("Description");
                    result.Add("DeliveryIntention");
                    result.Add("IsYearEndAdjustment");
                    break;
                case ImportExportSubTypes.Receipts:
                    result.Add("Description");
                    result.Add("CardId");
                    result.Add("IsYearEndAdjustment");
                    break;
                case ImportExportSubTypes.InventoryAdj:
                    result.Add("IsYearEndAdjustment");
                    break;
                case ImportExportSubTypes.MiscellaneousSale:
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("DiscountDays");
                        result.Add("Discount");
                        result.Add("MonthlyCharges");
                    }
                    break;
                case ImportExportSubTypes.ProfessionalSale:
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("DiscountDays");
                        result.Add("Discount");
                        result.Add("MonthlyCharges");
                        result.Add("CustomerPO");
                    }
                    break;
                case ImportExportSubTypes.ServiceSale:
                    result.Add("TaxAmount");
                    result.Add("FreightTaxAmount");
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("DiscountDays");
                        result.Add("Discount");
                        result.Add("MonthlyCharges");
                    }
                    break;
                case ImportExportSubTypes.ItemSale:
                    result.Add("TaxAmount");
                    result.Add("FreightTaxAmount");
                    if (productProfile.ProductCode == ProductCode.VALNEVIKPFM)
                    {
                        result.Add("DiscountDays");
                        result.Add("Discount");
                        result.Add("MonthlyCharges");
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same period-to-month rule as in GetAvailableFieldsForExport, applied to a mapping's
        /// localised label. Labels that do not match the budget pattern are left untouched.
        /// </summary>
        private static void LocalizeBudgetsFiscalYear(int currentFiscalYear, int startFiscalMonth, ImportPropertyMapping map)
        {
            var match = REGEX_FISCAL_YEAR.Match(map.Attribute.ToString());
            if (match.Success)
            {
                int year = currentFiscalYear;
                if (match.Groups["year"].Value != "This") year++;
                int month = startFiscalMonth + int.Parse(match.Groups["month"].Value) - 1;
                string monthName;
                if (month > 12)
                {
                    monthName = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.MonthNames[month - 13];
                }
                else
                {
                    monthName = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.MonthNames[month - 1];
                }
                map.LocalizedProperty = string.Format(map.LocalizedProperty, year, monthName);
            }
        }

        /// <summary>
        /// Clears the previous results and log, validates, then starts Import on a long-running
        /// task and hands back a tracker holding the task and its cancellation source.
        /// </summary>
        public IImportTracker ImportFile()
        {
            // Clearing happens before validation, so a failed validation still leaves the record
            // with no results and no old log.
            DataRecord.ImportResults.Clear();
            ImportLog.DeleteExistingLogFile(DataRecord);
            // Throws HuxleyUIValidationException on the calling thread, so no task is started when
            // settings are invalid.
            ValidateSettings(DataRecord);

            var tracker = new ImportTracker();
            var source = new CancellationTokenSource();
            // Passing the token to StartNew means the task never runs if cancellation is requested
            // before it is scheduled. TaskCreationOptions.LongRunning asks the default scheduler
            // for a dedicated thread.
            var task = Task.Factory.StartNew(() => Import(Context, DataRecord, tracker), source.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            tracker.StartTracking(task, source);

            return tracker;
        }

        /// <summary>
        /// Background body of a file import. It feeds each batch of results from the import service
        /// into the settings and tracker, then sets the final status and writes the log.
        /// </summary>
        private void Import(IUIContext context, IImportExportSettings settings, IImportTracker tracker)
        {
            tracker.Status = ImportStatus.Preparing;
            // The total is the line count recorded when the headers were read, so
            // GetImportFileHeaders must have run for this settings record.
            tracker.UpdateTotalCounts(ImportRecordCountingStatus.LineCount, settings.ImportFileLines);

            try
            {
                var importSettings = settings.ToImportSettings();

                // With online payments Enabled, the record's online payment and surcharge choices
                // are copied into the import settings.
                if (OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Enabled)
                {
                    importSettings.OnlineInvoicePayment = settings.OnlineInvoicePayment;
                    importSettings.ApplySurcharge = settings.ApplySurcharge;
                }else if(ComplianceRegion == ComplianceRegion.ANZ && 
                         OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.SurchargeOnly)
                {
                    // In the ANZ region with SurchargeOnly registration, online invoice payment is
                    // forced off. In every other case the values from ToImportSettings stand.
                    importSettings.OnlineInvoicePayment = false;
                }
                
                // Only mapped headers are sent, so unmapped file columns are not imported.
                var headers = settings.GetMappedHeaders();
                // Cache and current culture are handed to the service only in in-process mode;
                // otherwise it receives null for both.
                foreach (var result in ImportService.Import(settings.ImportFileName, settings.ImportFileFormat,
                    settings.ImportFirstLineContent, importSettings, headers, context.Connection.IsForInProcMode ? context.Cache : null,
                    context.Connection.IsForInProcMode ? Thread.CurrentThread.CurrentCulture : null))
                {
                    // Results are appended batch by batch, and the progress count is the running
                    // total of results so far.
                    settings.ImportResults.AddRange(result.Result);
                    tracker.UpdateProgress(settings.ImportResults.Count, result.Result);

                    // Cancellation is checked only between batches, so a batch already underway
                    // always finishes first.
                    if (tracker.CancellationToken.IsCancellationRequested)
                        break;
                }

                // Import finished, or stopped early because it was cancelled
                tracker.Status = tracker.CancellationToken.IsCancellationRequested
                    ? ImportStatus.Cancelled
                    : ImportStatus.Completed;
            }
            catch (HuxleyApplicationException ex)
            {
                // Import failed
                tracker.Status = ImportStatus.Failed;
                // Application errors are logged to the import log before being rethrown to the
                // task.
                ImportLog.SaveImportExceptionToLogFile(settings, ex);
                throw;
            }
            catch (IOException ex)
            {
                // Import failed
                tracker.Status = ImportStatus.Failed;
                ImportLog.SaveImportExceptionToLogFile(settings, ex);
                // A file held by another process, recognised by its message text, is shown to the
                // user and not rethrown. The method then carries on to write the results log and
                // telemetry with status Failed. Other IOExceptions are rethrown.
                if (ex.Message.Contains("The process cannot access the file"))
                {
                    if (ex.Message.Contains("because it is being used by another process"))
                    {
                        MessageBoxAlert.Show(MessageBoxAlertType.Information, ex.Message, MessageBoxAlertButtons.Ok);
                    }
                }
                else
                {
                    throw;
                }
            }
            catch (Exception)
            {
                // Import failed
                tracker.Status = ImportStatus.Failed;
                // Any other exception marks the import failed and is rethrown without being
                // written to the log file.
                throw;
            }

            // Reached after a completed or cancelled run, and after the handled file-in-use case.
            ImportLog.SaveImportResultToLogFile(settings, Context.ProductProfile, false);
            TrackTransaction(TrackableMetricValue.TransactionAction.Imported, settings);
        }

        /// <summary>
        /// Sends an import telemetry event only for Sale imports that brought in at least one
        /// record.
        /// </summary>
        private void TrackTransaction(TrackableMetricValue.TransactionAction action, IImportExportSettings importResults)
        {
            if (importResults.ImportType != ImportExportTypes.Sale)
            {
                return;
            }

            // Records without errors and records with warnings both count. For example, 10 clean
            // and 2 warned records report a Count of "12".
            var importCount = importResults.ImportRecordsWithoutError + importResults.ImportRecordsWithWarning;
            if (importCount == 0)
            {
                return;
            }

            // The layout type is the subtype's enum name with any "Sales" text removed.
            var properties = new Dictionary<string, string> {
                { "TransactionType", Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics.TransactionType.Invoice.ToString() },
                { "TransactionLayoutType", importResults.ImportSubType.ToString().Replace("Sales", "") },
                { "Count", importCount.ToString() }
            };

            // An unset online-payment or surcharge choice counts as true. The reported enabled
            // flag also needs registration status Enabled.
            var isOnlinePaymentsEnabledInInvoice = (importResults.OnlineInvoicePayment ?? true);
            var surchargeEnabled = (importResults.ApplySurcharge ?? true);
            var onlinePaymentsRegistrationStatus = Context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
            var onlineInvoicePaymentEnabled = onlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Enabled && isOnlinePaymentsEnabledInInvoice;
            properties.Add("OnlineInvoicePaymentEnabled", onlineInvoicePaymentEnabled.ToString());
            properties.Add("isOnlinePaymentsEnabledInInvoice", isOnlinePaymentsEnabledInInvoice.ToString());
            properties.Add("onlinePaymentsRegistrationStatus", onlinePaymentsRegistrationStatus.ToString());
            properties.Add("SurchargeEnabled", surchargeEnabled.ToString());
            properties.Add("BPayEnabled", false.ToString());

            // Builds a tracker through the shared factory for this controller's context and sends
            // the event.
            _telemetryTrackerProvider.Value(this).TrackTransaction(action, properties);
        }
        
        /// <summary>
        /// Gathers every problem before throwing, so the user sees a missing type, a missing file
        /// and mapping errors together in one exception.
        /// </summary>
        private void ValidateSettings(UIImportExportSettings dataRecord)
        {
            var errors = new List<IUIValidationResult>();
            if (dataRecord.ImportType == ImportExportTypes.None ||
                dataRecord.ImportSubType == ImportExportSubTypes.None)
            {
                errors.Add(dataRecord.WrapValidationResult(Severity.Error,
                    ValidationCodes.ImportTypesRequired, nameof(dataRecord.ImportType)));
            }

            if (!File.Exists(dataRecord.ImportFileName))
            {
                errors.Add(dataRecord.WrapValidationResult(Severity.Error,
                    ValidationCodes.ImportFileNotFound, nameof(dataRecord.ImportFileName), dataRecord.ImportFileName));
            }

            // Mapping checks run against the record's business object, and each result is wrapped
            // as a UI validation result.
            errors.AddRange(ValidateMappings(dataRecord.BusinessObject).Select(x => dataRecord.WrapValidationResult(x)));
            if (errors.Count > 0)
            {
                throw new HuxleyUIValidationException(errors);
            }
        }

        #endregion

        #endregion

        #region Receive from Accountant Methods

        /// <summary>
        /// Runs the receive-from-accountant load synchronously on the calling thread, reporting
        /// progress through ImportProgress.
        /// </summary>
        public void ReceiveFromAccountant()
        {
            ReceiveFromAccountant(DataRecord, ImportProgress);
        }

        /// <summary>
        /// Reads the accountant file in batches and passes each to the record's receive service,
        /// collecting results and reporting cumulative progress.
        /// </summary>
        private void ReceiveFromAccountant(IImportExportSettings dataRecord, ImportProgress updateProgress)
        {
            dataRecord.ImportResults.Clear();
            ImportLog.DeleteExistingLogFile(dataRecord);

            try
            {
                // The service gets the context's cache before any data is passed to it.
                dataRecord.ReceiveFromAccountantService.Cache = Context.Cache;
                using (Stream stream = new FileStream(dataRecord.ImportFileName, FileMode.Open, FileAccess.Read))
                {
                    // The file is always read as fixed format with a header first line and Txt
                    // records, whatever the record's own import settings say.
                    using (var importData = new ImportData(stream, ImportExportFormat.Fixed,
                        ImportExportFirstLine.Header, ImportExportRecordFormat.Txt))
                    {
                        int totalProcessed = 0;

                        // Progress is reported as 0 before the first batch, then after each batch,
                        // when a handler is given.
                        if (updateProgress != null)
                            updateProgress(dataRecord, new ImportProgressEventArgs { TotalProcessed = totalProcessed });
                        while (!importData.EndOfData)
                        {
                            var records = importData.GetNextRecords().Select(a => a.Fields).ToList();

                            try
                            {
                                var collections = dataRecord.ReceiveFromAccountantService.ImportData(records, dataRecord.SuppressChanges);
                                dataRecord.ImportResults.AddRange(collections);
                            }
                            catch (HuxleyApplicationException ex)
                            {
                                ImportLog.SaveImportExceptionToLogFile(dataRecord, ex);
                                throw;
                            }

                            // A running total: batches of 100 and 40 records report 100 and then
                            // 140.
                            totalProcessed += records.Count;
                            if (updateProgress != null)
                                updateProgress(dataRecord, new ImportProgressEventArgs { TotalProcessed = totalProcessed });

                        }
                    }
                }
            }
            catch (IOException ex)
            {
                ImportLog.SaveImportExceptionToLogFile(dataRecord, ex);
                throw;
            }
            // The results log is written only after every batch succeeds, since each caught
            // exception is rethrown first.
            ImportLog.SaveImportResultToLogFile(dataRecord, Context.ProductProfile, true);
        }

        #endregion

        #region RetailManager

        /// <summary>
        /// Imports a retail manager file. On success, when changes are not suppressed, it rewrites
        /// the file's header to mark it imported, and it returns false if any result carries an
        /// error.
        /// </summary>
        public bool ImportRetailManager(IImportExportSettings dataRecord, ImportRetailManagerProgress updateProgress)
        {
            //This is to determine if when the import fails - that the source file has not been replaced by the copy with the substituted header
            var success = true;
            dataRecord.ImportResults.Clear();
            ImportLog.DeleteExistingLogFile(dataRecord);

            try
            {
                // Opened for reading and writing because the header may be rewritten in place on
                // the same stream.
                using (Stream stream = new FileStream(dataRecord.ImportFileName, FileMode.Open, FileAccess.ReadWrite))
                {
                    using (var context = dataRecord.ImportRetailManagerService.OpenData(stream))
                    {
                        var header = dataRecord.ImportRetailManagerService.GetHeader(context);
                        // With no header nothing is imported: success stays true, and the empty
                        // result log is still written.
                        if (header != null)
                        {

                            // An initial zero-progress report is sent before the handler is
                            // attached to the service's own progress event.
                            if (updateProgress != null)
                            {
                                updateProgress(dataRecord.ImportRetailManagerService,
                                    new ImportRetailManagerProgressEventArgs
                                    {
                                        TotalProcessed = 0
                                    });

                                dataRecord.ImportRetailManagerService.ImportRetailManagerProgress +=
                                    updateProgress;
                            }

                            try
                            {
                                foreach (var result in
                                    dataRecord.ImportRetailManagerService.ImportData(context, dataRecord.SuppressChanges))
                                {
                                    dataRecord.ImportResults.Add(result);
                                }

                                if (dataRecord.ImportResults != null)
                                {
                                    // A single error-severity validation on any result makes the
                                    // whole import count as failed.
                                    foreach (var irm in dataRecord.ImportResults)
                                    {
                                        if (irm.ValidationResults.Any(x => x.Severity == Severity.Error))
                                        {
                                            success = false;
                                        }
                                    }
                                    // The file is rewritten only for a real import with no errors,
                                    // so a failed or suppressed run leaves the source file
                                    // untouched.
                                    if (!dataRecord.SuppressChanges && success)
                                    {
                                        // Reads everything after the header into memory, then
                                        // writes the new header at the start followed by that
                                        // data.
                                        var importLength = Convert.ToInt32(stream.Length - header.Length);
                                        var data = new Byte[importLength];
                                        stream.Seek(header.Length, SeekOrigin.Begin);
                                        stream.Read(data, 0, importLength);
                                        // "[Exported]" and "[Imported]" are both ten characters,
                                        // so the new header covers the same span and the stream
                                        // length stays the same.
                                        var replacementHeader =
                                            Encoding.UTF8.GetBytes(header.Replace("[Exported]", "[Imported]"));
                                        stream.Seek(0, SeekOrigin.Begin);
                                        stream.Write(replacementHeader, 0, replacementHeader.Length);
                                        stream.Write(data, 0, data.Length);
                                    }
                                }

                            }
                            catch (HuxleyApplicationException ex)
                            {
                                ImportLog.SaveImportExceptionToLogFile(dataRecord, ex);
                                throw;
                            }
                            finally
                            {
                                // The handler is detached in finally so the service does not keep
                                // forwarding progress after a failure.
                                if (updateProgress != null)
                                    dataRecord.ImportRetailManagerService.ImportRetailManagerProgress -=
                                        updateProgress;
                            }

                            context.Close();
                        }
                        stream.Close();
                    }
                }
            }
            catch (IOException ex)
            {
                ImportLog.SaveImportExceptionToLogFile(dataRecord, ex);
                throw;
            }
            // Written after an import with or without errors; an exception that escapes skips it.
            ImportLog.SaveImportResultToLogFile(dataRecord, Context.ProductProfile, false);
            return success;
        }

        #endregion
        #region Export Filter Methods
        /// <summary>
        /// Makes the given filter the one watched for changes. It detaches from the previous filter
        /// first, and a null filter leaves nothing watched.
        /// </summary>
        public void SetSearchFilter(ExportFilter filter)
        {
            if (FilterChanged == null)
            {
                // The handler is created once and reused, so the same instance can be both
                // attached and detached.
                FilterChanged =
                    new PropertyChangedEventHandler(this._filter_PropertyChanged);
            }
            if (_filter != null)
            {
                _filter.PropertyChanged -= FilterChanged;
            }
            _filter = filter;

            if (_filter != null)
            {
                _filter.PropertyChanged += FilterChanged;
            }

            _filter = filter;
        }

        /// <summary>
        /// Any property change on the watched filter reloads the controller's data through the base
        /// ResetData.
        /// </summary>
        void _filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ResetData(true);
        }

        /// <summary>
        /// Saves the criteria relevant to the current export type into the session store. A null
        /// criteria object saves nothing.
        /// </summary>
        public void SaveFilterSetting(IExportCriteria ExportFilter)
        {
            if (ExportFilter != null)
            {

                // Date-bearing types store each date or clear its key, so an empty date does not
                // leave the previous session value behind. The criteria must implement
                // IExportDateCriteria, or the cast throws.
                if (DataRecord.ImportExportType == ImportExportTypes.ActivitySlip
                     || DataRecord.ImportExportType == ImportExportTypes.Timesheet
                     || DataRecord.ImportExportType == ImportExportTypes.Journal
                     || DataRecord.ImportExportType == ImportExportTypes.CashPayment
                     || DataRecord.ImportExportType == ImportExportTypes.CashReceipts
                     || DataRecord.ImportExportType == ImportExportTypes.InventoryAdj
                     || DataRecord.ImportExportType == ImportExportTypes.JournalTransaction
                     || DataRecord.ImportExportType == ImportExportTypes.Sale
                     || DataRecord.ImportExportType == ImportExportTypes.Purchase
                     || DataRecord.ImportExportType == ImportExportTypes.ContactLog)
                {
                    if (((IExportDateCriteria)ExportFilter).ToDate.HasValue)
                    {
                        Context.SessionStore.SetDateTime(StoreKeys.ToDate, ((IExportDateCriteria)ExportFilter).ToDate.Value);

                    }
                    else
                    {
                        Context.SessionStore.ClearKey(StoreKeys.ToDate);
                    }

                    if (((IExportDateCriteria)ExportFilter).FromDate.HasValue)
                    {
                        Context.SessionStore.SetDateTime(StoreKeys.FromDate, ((IExportDateCriteria)ExportFilter).FromDate.Value);
                    }
                    else
                    {
                        Context.SessionStore.ClearKey(StoreKeys.FromDate);
                    }

                }

                if (DataRecord.ImportExportSubType == ImportExportSubTypes.Account)
                {
                    // Zero month or zero year leaves the stored value unchanged, while the
                    // thirteen-period option is always written.
                    if (((IExportAccountCriteria)ExportFilter).BalanceAsOfMonth != 0)
                    {
                        Context.SessionStore.SetInt(StoreKeys.AccountBalanceAsOfMonth,
                            ((IExportAccountCriteria)ExportFilter).BalanceAsOfMonth);
                    }

                    if (((IExportAccountCriteria)ExportFilter).BalanceAsOfFY != 0)
                    {
                        Context.SessionStore.SetInt(StoreKeys.AccountBalanceAsOfFY, ((IExportAccountCriteria)ExportFilter).BalanceAsOfFY);
                    }

                    Context.SessionStore.SetObject(StoreKeys.AccountThirteenPeriodOption,
                        ((IExportAccountCriteria)ExportFilter).ThirteenPeriodOption);
                }

                // Types that filter by card store the identifiers text; this cast needs
                // IExportCardCriteria.
                if (DataRecord.ImportExportType == ImportExportTypes.Card
                     || DataRecord.ImportExportType == ImportExportTypes.ActivitySlip
                     || DataRecord.ImportExportType == ImportExportTypes.Timesheet
                     || DataRecord.ImportExportType == ImportExportTypes.ContactLog
                     || DataRecord.ImportExportType == ImportExportTypes.Sale
                     || DataRecord.ImportExportType == ImportExportTypes.Purchase)
                {
                    Context.SessionStore.SetString(StoreKeys.ExportFilter, ((IExportCardCriteria)ExportFilter).Identifiers);
                }

                if (DataRecord.ImportExportType == ImportExportTypes.Card)
                {
                    Context.SessionStore.SetString(StoreKeys.CardExportPostcode, ((IExportCardCriteria)ExportFilter).Postcode);
                }

                if (DataRecord.ImportExportType == ImportExportTypes.Purchase)
                {
                    Context.SessionStore.SetObject(StoreKeys.ExportPurchaseStatus,
                        ((IExportStatusCriteria)ExportFilter).PurchaseStatus);
                }

                if (DataRecord.ImportExportType == ImportExportTypes.Sale)
                {
                    Context.SessionStore.SetObject(StoreKeys.ExportSaleStatus, ((IExportStatusCriteria)ExportFilter).SaleStatus);
                }

                if (DataRecord.ImportExportType == ImportExportTypes.JournalTransaction)
                {
                    Context.SessionStore.SetObject(StoreKeys.ExportSourceJournal,
                        ((IExportJournalCriteria)ExportFilter).SourceJournal);
                    Context.SessionStore.SetObject(StoreKeys.ExportReceiptJournalType,
                        ((IExportJournalCriteria)ExportFilter).ReceiptJournalType);
                    Context.SessionStore.SetObject(StoreKeys.ExportDisbursementJournalType,
                        ((IExportJournalCriteria)ExportFilter).DisbursementJournalType);
                }
            }
        }

        /// <summary>
        /// Rebuilds a filter from the session store. Missing ints and enums read back as -1, the
        /// "unset" value, and missing dates and strings as the store's defaults.
        /// </summary>
        public ExportFilter RetrieveFilterSetting()
        {
            var filter = new ExportFilter
            {
                ToDate = Context.SessionStore.GetDateTime(StoreKeys.ToDate),
                FromDate = Context.SessionStore.GetDateTime(StoreKeys.FromDate),
                BalanceAsOfMonth = Context.SessionStore.GetInt(StoreKeys.AccountBalanceAsOfMonth,-1),
                BalanceAsOfFY = Context.SessionStore.GetInt(StoreKeys.AccountBalanceAsOfFY,-1),
                Identifiers = Context.SessionStore.GetString(StoreKeys.ExportFilter),
                Postcode = Context.SessionStore.GetString(StoreKeys.CardExportPostcode),
                SaleStatus = (ExportSaleRegisterType)Context.SessionStore.GetObject(StoreKeys.ExportSaleStatus, (ExportSaleRegisterType)(-1)),
                PurchaseStatus = (ExportPurchaseRegisterType)Context.SessionStore.GetObject(StoreKeys.ExportPurchaseStatus, (ExportPurchaseRegisterType)(-1)),
                SourceJournal = (SourceJournal)Context.SessionStore.GetObject(StoreKeys.ExportSourceJournal, (SourceJournal)(-1)),
                DisbursementJournalType = (DisbursementJournalType)Context.SessionStore.GetObject(StoreKeys.ExportDisbursementJournalType, (DisbursementJournalType)(-1)),
                ReceiptJournalType = (ReceiptJournalType)Context.SessionStore.GetObject(StoreKeys.ExportReceiptJournalType, (ReceiptJournalType)(-1)),
                ThirteenPeriodOption = (ThirteenPeriodOptions)Context.SessionStore.GetObject(StoreKeys.AccountThirteenPeriodOption, (ThirteenPeriodOptions)(-1))
            };
            // The restored filter becomes the watched one, so editing it reloads the data.
            SetSearchFilter(filter);
            return filter;
        }
        #endregion
        /// <summary>
        /// Uses the injected helper if present, otherwise builds one from Context once and keeps
        /// it.
        /// </summary>
        public bool IsOnlineBackupRestoreEnabled()
        {
            if (_onlineBackupRestoreHelper == null)
            {
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);
            }
            return _onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
        }

        /// <summary>
        /// ExportProgress is forwarded to the export service during ExportFile.
        /// ExportToCeeDataProgress is forwarded during SendToCeeData.
        /// </summary>
        public event ExportProgress ExportProgress;
        public event ExportToCeeDataProgress ExportToCeeDataProgress;

        /// <summary>
        /// Describes one Premier-only column: its insertion index in the mapping list, its label,
        /// the mapping property it matches, and whether it is display-only or mandatory.
        /// </summary>
        private class PremierOnlyField
        {
            public PremierOnlyField(int position, string label, string property, bool displayOnly, bool mandatory)
            {
                Position = position;
                Label = label;
                Property = property;
                IsDisplayOnly = displayOnly;
                IsMandatory = mandatory;
            }

            /// <summary>
            /// Short form: the property name equals the label, and the field is display-only and
            /// not mandatory.
            /// </summary>
            public PremierOnlyField(int position, string label)
                : this(position, label, label, true, false)
            {
            }

            /// <summary>
            /// Index passed to List.Insert in GetImportMappings; it is used only when it does not
            /// exceed the current mapping count.
            /// </summary>
            public int Position { get; set; }

            public string Label { get; set; }

            public string Property { get; set; }

            public bool IsDisplayOnly { get; set; }

            public bool IsMandatory { get; set; }
        }
    }
}
