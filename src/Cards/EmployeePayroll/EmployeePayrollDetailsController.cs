/*
 * Runs the employee payroll details card. It holds the edited UIEmployeePayrollDetails record,
 * fills the card's dropdown lists with localised enum entries, builds new standard pay lines for
 * each payroll category kind, and hooks into the base save steps. Before a save, new standard pay
 * lines that repeat a stored line's category and line type are dropped. After a save, loaded pay
 * history registers are inserted or updated through a register service that is created on first
 * use. Six nested view controllers each load one kind of payroll category summary and are also
 * created on first access. Standard pay hours are captured when the tab loads, so a later edit of
 * rate or frequency can offer to put them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Core.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using PresentationPayrollCategorySummary = VALNEVIK.Huxley.Presentation.API.PresentationEntities.IWagesPayrollCategorySummary;
using ObjectPayrollCategorySummary = VALNEVIK.Huxley.API.Presentation.PresentationEntities.IPayrollCategorySummary;
namespace VALNEVIK.Huxley.UI.Controllers.Cards.EmployeePayroll
{
    /// <summary>
    /// Root controller for UIEmployeePayrollDetails backed by the payroll details service. Services
    /// and child view controllers are held in fields and created on first read, so nothing is built
    /// until a caller first touches it.
    /// </summary>
    public class EmployeePayrollDetailsController : BaseControllerRootEntity<IIntEmployeePayrollDetailsService, IEmployeePayrollDetails, UIEmployeePayrollDetails>
    {
        /// <summary>
        /// Set once in the constructor. The parameterless constructor supplies a MessageBoxAlert,
        /// and another IMessageBoxAlert can be passed in so the revert prompt can be replaced, for
        /// example in tests.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Hours on the base hourly wages line, as captured by FetchInitialValueWhenLoadingTab. It
        /// stays null when no such line exists, and HandleStandardPayHoursReverting then does
        /// nothing.
        /// </summary>
        public decimal? InitialStandardPayHours;
        /// <summary>
        /// Backing field for PayHistoryCategoryRegisterService. It stays null until that property
        /// is first read.
        /// </summary>
        private IIntEmployeePayrollCategoryRegistersService _payHistoryCategoryRegisterService;
        /// <summary>
        /// Backing fields for the six category view controllers. Cleanup disposes and clears the
        /// wages and taxes ones, so a later read of their properties builds new instances.
        /// </summary>
        private EmployeePayrollDetailsWagesControllerView _wagesViewController;
        private EmployeePayrollDetailsTaxesControllerView _taxesViewController;
        private EmployeePayrollDetailsDeductionControllerView _deductionViewController;
        private EmployeePayrollDetailsExpenseControllerView _expenseViewController;
        private EmployeePayrollDetailsEntitlementControllerView _entitlementViewController;
        private EmployeePayrollDetailsSuperannuationControllerView _superannuationViewController;
        /// <summary>
        /// Filled either by InjectPayrollSettings or on the first read of PayrollSettings.
        /// Whichever happens first wins, because the property only loads when the field is null.
        /// </summary>
        private IPayrollSettings _payrollSettings;
        private IPresentationPayrollService _presentationPayrollService;
        private IIntActivitySlipService _activitySlipService;
        private IIntTimesheetEntryService _timesheetEntryService;
        /// <summary>
        /// Narrows the base context by a direct cast. A base context that is not a CardContext
        /// makes every member using Context throw InvalidCastException.
        /// </summary>
        public new CardContext Context => (CardContext)base.Context;

        /// <summary>
        /// The injected alert is used only by ShowStandardPayHoursMessage.
        /// </summary>
        public EmployeePayrollDetailsController(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        public EmployeePayrollDetailsController() : this(new MessageBoxAlert()) { }

        /// <summary>
        /// Runs the base secondary save first. Then, if the object saved alongside is a UIEmployee
        /// and this payroll record has not been stored yet, it takes that employee's new Id. This
        /// links the payroll details to the employee created in the same save. Existing records
        /// keep their EmployeeId.
        /// </summary>
        public override void SecondarySave(IUIObject savedObject)
        {
            base.SecondarySave(savedObject);
            UIEmployee savedEmployee = savedObject as UIEmployee;
            if (savedEmployee != null && DataRecord.IsNew)
                DataRecord.EmployeeId = savedEmployee.Id;
        }

        /// <summary>
        /// Stores the period as an int under the session key. RetrieveFilterSetting casts that int
        /// straight back to PayrollReportPeriod, so the two methods must use the same key and
        /// conversion.
        /// </summary>
        public void SaveFilterSetting(PayrollReportPeriod payrollReportPeriod)
        {
            Context.SessionStore.SetInt(StoreKeys.PayrollHistoryPeriod, payrollReportPeriod.GetHashCode());
        }

        /// <summary>
        /// Falls back to 0 when nothing is stored, which casts to whichever PayrollReportPeriod
        /// member has value 0.
        /// </summary>
        public PayrollReportPeriod RetrieveFilterSetting()
        {
            return (PayrollReportPeriod)Context.SessionStore.GetInt(StoreKeys.PayrollHistoryPeriod, 0);
        }

        /// <summary>
        /// Keeps only the objects the base filter passes whose CanPerformSave is true. Objects that
        /// report false are never sent to the save steps.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "refactoring: DuplicateCode")]
        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            return base.SaveChangesFilterObjectsToSave(uiObjectsToSave).Where(x => x.CanPerformSave);
        }

        /// <summary>
        /// Resets the context container first, so the GetContainerObject call below fetches fresh
        /// data. A new record stops after the reset because it has no stored employee to load for.
        /// Registers are injected only when the container has them, and in every non-new case the
        /// record then resets its own registers and standard pay list.
        /// </summary>
        public void ResetRegistersAndStandardPayList()
        {
            Context.ResetContainer();
            if (DataRecord.IsNew)
                return;
            ICardContainer cardContainer = Context.GetContainerObject(DataRecord.EmployeeId);
            if (cardContainer.EmployeePayrollCategoryRegisters != null)
                DataRecord.InjectEmployeePayrollCategoryRegisters(cardContainer.EmployeePayrollCategoryRegisters);
            DataRecord.ResetRegistersAndStandardPayList();
        }

        /// <summary>
        /// Sets UseWorker false on all six views before any of them refreshes. Reading the
        /// properties here also creates any view that did not exist yet. The flag is not restored,
        /// so later refreshes of these views also run with it off.
        /// </summary>
        public void RefreshPayrollCategoriesDataViews()
        {
            WagesViewController.UseWorker = false;
            TaxesViewController.UseWorker = false;
            DeductionViewController.UseWorker = false;
            EntitlementViewController.UseWorker = false;
            ExpenseViewController.UseWorker = false;
            SuperannuationViewController.UseWorker = false;

            WagesViewController.RefreshDataView();
            TaxesViewController.RefreshDataView();
            DeductionViewController.RefreshDataView();
            EntitlementViewController.RefreshDataView();
            ExpenseViewController.RefreshDataView();
            SuperannuationViewController.RefreshDataView();
        }

        /// <summary>
        /// Reloads the stored payroll details for the record's employee and pushes them into the UI
        /// record. New records are skipped. A null result from the context leaves the record as it
        /// was.
        /// </summary>
        public void RefreshEmployeePayrollDetails()
        {
            if (DataRecord.IsNew)
                return;
            IEmployeePayrollDetails newEmployeePayrollDetails = Context.GetEmployeePayrollDetails(DataRecord.EmployeeId);
            if (newEmployeePayrollDetails != null)
                DataRecord.InjectBusinessObject(newEmployeePayrollDetails);
        }

        /// <summary>
        /// Runs only for an existing IEmployeePayrollDetails. It loads the stored copy and maps
        /// each stored standard pay line's PayrollCategoryId to that line's runtime type. Any new
        /// line with the same category id and the same runtime type is then removed before the base
        /// save. Example: stored has an hourly line for category 5 and a salary line for category
        /// 7, and the list being saved holds new lines hourly 5 at index 2 and salary 9 at index 3.
        /// Only index 2 is removed. A new salary line for category 5 would stay, because the types
        /// differ.
        /// </summary>
        protected override void SaveChangesPrePerformSave(IUIObject uiObjectToSave, object extractedObject)
        {
            IEmployeePayrollDetails payrollDetailsToSave = extractedObject as IEmployeePayrollDetails;
            if (payrollDetailsToSave != null && !payrollDetailsToSave.IsNew)
            {
                IEmployeePayrollDetails employeePayrollDetails = ObjectService.GetItemById(payrollDetailsToSave.Id);

                // Maps category id to line type. Dictionary.Add throws ArgumentException if two
                // stored lines report the same category id.
                var propertyTypeDictionary = new Dictionary<int, Type>();

                // Remove all existing new StandardPay lines for payroll category, and only insert the new one.
                foreach (var employeePayrollDetailsLineBase in employeePayrollDetails.StandardPay)
                {
                    // Lines are read by reflection because the base line type carries no shared
                    // category id member. GetProperty returns null for line types without that
                    // property, and those lines are skipped.
                    var property = employeePayrollDetailsLineBase.GetType().GetProperty("PayrollCategoryId");
                    if (property != null)
                    {
                        // Convert.ToInt32 turns a null property value into 0, so such a line is
                        // keyed under category 0.
                        propertyTypeDictionary.Add(Convert.ToInt32(property.GetValue(employeePayrollDetailsLineBase, null)), employeePayrollDetailsLineBase.GetType());
                    }
                }

                // This query is deferred. It is enumerated in the loop below, before any removal,
                // so the list is not changed while it is being walked.
                var newEmployeePayrollDetailsLines = payrollDetailsToSave.StandardPay.Where(l => l.IsNew);

                var indexesOfNewPayrollDetailsLinesToRemove = new List<int>();

                foreach (var newEmployeePayrollDetail in newEmployeePayrollDetailsLines)
                {
                    var property = newEmployeePayrollDetail.GetType().GetProperty("PayrollCategoryId");
                    if (property != null)
                    {
                        var propertyValue = Convert.ToInt32(property.GetValue(newEmployeePayrollDetail, null));

                        // Both the category id and the exact runtime type must match. Different
                        // line kinds sharing an id are kept.
                        if (propertyTypeDictionary.ContainsKey(propertyValue) && propertyTypeDictionary[propertyValue] == newEmployeePayrollDetail.GetType())
                        {
                            // IndexOf gives the position of the first item in StandardPay equal to
                            // this line, which is the position RemoveAt needs below.
                            indexesOfNewPayrollDetailsLinesToRemove.Add(payrollDetailsToSave.StandardPay.IndexOf(newEmployeePayrollDetail));
                        }
                    }
                }

                // Sorting ascending and then reversing removes the highest index first. Earlier
                // positions therefore stay valid: indexes [3, 1] remove index 3 and then index 1.
                // In ascending order, removing 1 would shift the old index 3 down to 2.
                indexesOfNewPayrollDetailsLinesToRemove.Sort();
                indexesOfNewPayrollDetailsLinesToRemove.Reverse();

                foreach (var index in indexesOfNewPayrollDetailsLinesToRemove)
                {
                    payrollDetailsToSave.StandardPay.RemoveAt(index);
                }
            }

            // Always called, after any pruning, so the base save sees the trimmed StandardPay
            // list. New records and other object types pass through unchanged.
            base.SaveChangesPrePerformSave(uiObjectToSave, extractedObject);
        }

        /// <summary>
        /// Writes pay history registers only after the payroll details themselves are saved, and
        /// only when pay history was loaded into the record. The saved object's Id is then
        /// available for registers that were not yet linked. The base post-save step runs last in
        /// every case.
        /// </summary>
        protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
        {
            IEmployeePayrollDetails employeePayrollDetails = savedObject as IEmployeePayrollDetails;
            if (employeePayrollDetails != null && DataRecord.IsPayHistoryDataLoaded)
            {
                foreach (UIEmployeePayrollCategoryRegisters displayCategoryRegister in DataRecord.EmployeePayrollCategoryRegistersUIList)
                {
                    // A register is written when it already exists or when its total is non-zero.
                    // New rows with a zero total create no records, while existing rows are
                    // written even at zero.
                    if (!displayCategoryRegister.IsNew || displayCategoryRegister.TotalRegistersAmount() != 0)
                    {
                        IEmployeePayrollCategoryRegisters employeePayHistoryRegister = displayCategoryRegister.BusinessObject;

                        // A register still linked to payroll details id 0 is replaced by a fresh
                        // register from the service, built from it and the just-saved details Id.
                        if (employeePayHistoryRegister.EmployeePayrollDetailsId == 0)
                        {
                            employeePayHistoryRegister = PayHistoryCategoryRegisterService.GetNewItem(employeePayHistoryRegister, employeePayrollDetails.Id);
                        }

                        // New registers are inserted and existing ones updated. The item replaced
                        // above is the one checked here.
                        if (employeePayHistoryRegister.IsNew)
                        {
                            PayHistoryCategoryRegisterService.InsertItem(employeePayHistoryRegister);
                        }
                        else
                        {
                            PayHistoryCategoryRegisterService.Update(employeePayHistoryRegister);
                        }
                    }
                }
            }
            base.SaveChangesPostPerformSave(uiObjectToSave, savedObject);
        }

        /// <summary>
        /// Created from the context on first read and reused afterwards.
        /// </summary>
        public IIntEmployeePayrollCategoryRegistersService PayHistoryCategoryRegisterService =>
            _payHistoryCategoryRegisterService ?? (_payHistoryCategoryRegisterService = Context.CreateService<IIntEmployeePayrollCategoryRegistersService>());

        /// <summary>
        /// Each view is built with this controller as parent, which provides the shared context. It
        /// is then reused until Cleanup clears it.
        /// </summary>
        public EmployeePayrollDetailsWagesControllerView WagesViewController => _wagesViewController ?? (_wagesViewController = new EmployeePayrollDetailsWagesControllerView(this));
        public EmployeePayrollDetailsTaxesControllerView TaxesViewController => _taxesViewController ?? (_taxesViewController = new EmployeePayrollDetailsTaxesControllerView(this));

        /// <summary>
        /// Disposes the taxes and wages views only if they were created, and nulls the fields so no
        /// disposed instance is handed out again. The base cleanup runs last.
        /// </summary>
        protected override void Cleanup()
        {
            if (_taxesViewController != null)
            {
                _taxesViewController.Dispose();
                _taxesViewController = null;
            }
            if (_wagesViewController != null)
            {
                _wagesViewController.Dispose();
                _wagesViewController = null;
            }
            base.Cleanup();
        }

        public EmployeePayrollDetailsDeductionControllerView DeductionViewController => _deductionViewController ?? (_deductionViewController = new EmployeePayrollDetailsDeductionControllerView(this));
        public EmployeePayrollDetailsExpenseControllerView ExpenseViewController => _expenseViewController ?? (_expenseViewController = new EmployeePayrollDetailsExpenseControllerView(this));
        public EmployeePayrollDetailsEntitlementControllerView EntitlementViewController => _entitlementViewController ?? (_entitlementViewController = new EmployeePayrollDetailsEntitlementControllerView(this));
        public EmployeePayrollDetailsSuperannuationControllerView SuperannuationViewController => _superannuationViewController ?? (_superannuationViewController = new EmployeePayrollDetailsSuperannuationControllerView(this));

        /// <summary>
        /// Returns a new list of enum values paired with text localised through ProductProfile.
        /// List order is the order the card shows. The same pattern is used by the other list
        /// builders below.
        /// </summary>
        public List<KeyValuePair<FrequencyOfPay, string>> GetPayFrequencyList()
        {
            return new List<KeyValuePair<FrequencyOfPay, string>>{
                                                                     new KeyValuePair<FrequencyOfPay, string>(FrequencyOfPay.Weekly, FrequencyOfPay.Weekly.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<FrequencyOfPay, string>(FrequencyOfPay.Fortnightly, FrequencyOfPay.Fortnightly.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<FrequencyOfPay, string>(FrequencyOfPay.FourWeekly, FrequencyOfPay.FourWeekly.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<FrequencyOfPay, string>(FrequencyOfPay.SemiMonthly, FrequencyOfPay.SemiMonthly.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<FrequencyOfPay, string>(FrequencyOfPay.Monthly, FrequencyOfPay.Monthly.GetLocalisedText(ProductProfile))
                                                                 };
        }

        public List<KeyValuePair<EmployeePayBasis, string>> GetEmployeePayBasisList()
        {
            return new List<KeyValuePair<EmployeePayBasis, string>>{
                                                                     new KeyValuePair<EmployeePayBasis, string>(EmployeePayBasis.Salary, EmployeePayBasis.Salary.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<EmployeePayBasis, string>(EmployeePayBasis.Hourly, EmployeePayBasis.Hourly.GetLocalisedText(ProductProfile))
                                                                 };
        }

        /// <summary>
        /// Pairs each tax table's Id with its Description, in the order the service returns its
        /// filtered and remapped tables. It creates a new service on every call.
        /// </summary>
        public List<KeyValuePair<int, string>> GetTaxTableList()
        {
            var pairedList = new List<KeyValuePair<int, string>>();
            ITaxTableService taxTableService = Context.CreateService<IIntTaxTableService>();
            foreach (var item in taxTableService.GetAllFilteredAndRemappedTaxTables())
            {
                pairedList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
            }

            return pairedList;
        }

        /// <summary>
        /// Looks up the table by a fixed description. Returns null when no table carries that
        /// description, so callers must handle a missing entry.
        /// </summary>
        public int? GetTaxFreeThresholdTaxTable()
        {
            ITaxTableService taxTableService = Context.CreateService<IIntTaxTableService>();
            ITaxTable taxFreeThresholdTable = taxTableService.GetTaxTableByDescription("Tax Free Threshold");
            return taxFreeThresholdTable == null ? (int?)null : taxFreeThresholdTable.Id;
        }

        /// <summary>
        /// Unspecified is paired with an empty string, which gives the list a blank first entry
        /// instead of localised text.
        /// </summary>
        public List<KeyValuePair<Gender, string>> GetGenderList()
        {
            return new List<KeyValuePair<Gender, string>>{
                                                                     new KeyValuePair<Gender, string>(Gender.Unspecified, string.Empty),
                                                                     new KeyValuePair<Gender, string>(Gender.Male, Gender.Male.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<Gender, string>(Gender.Female, Gender.Female.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<Gender, string>(Gender.Indeterminate, Gender.Indeterminate.GetLocalisedText(ProductProfile))
                                                                 };
        }

        /// <summary>
        /// Always returns the five base employment values. FixedTerm is appended at the end only
        /// when the context's container reports STP Phase 2, so its position depends on that flag.
        /// </summary>
        public List<KeyValuePair<StpEmploymentBasis, string>> GetEmploymentBasis()
        {
            var employmentList = new List<KeyValuePair<StpEmploymentBasis, string>>();
            var isStpPhase2 = (Context as ICardContext).GetContainerObject().IsStpPhase2;

            employmentList.AddRange(new[]
            {
                new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.None, StpEmploymentBasis.None.GetLocalisedText(ProductProfile)),
                new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.FullTime, StpEmploymentBasis.FullTime.GetLocalisedText(ProductProfile)),
                new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.Irregular, StpEmploymentBasis.Irregular.GetLocalisedText(ProductProfile)),
                new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.PartTime, StpEmploymentBasis.PartTime.GetLocalisedText(ProductProfile)),
                new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.SeniorOffice, StpEmploymentBasis.SeniorOffice.GetLocalisedText(ProductProfile))
            });

            if (isStpPhase2)
            {
                employmentList.Add(new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.FixedTerm, StpEmploymentBasis.FixedTerm.GetLocalisedText(ProductProfile)));
            }

            return employmentList;
            
        }

        /// <summary>
        /// Writes straight into the record without any check. PreInitializePaySlipEmail and
        /// PreInitializeEmploymentBasis below do the same for their fields.
        /// </summary>
        public void PreInitializeEmploymentCategory(EmploymentCategory employmentCategory)
        {
            DataRecord.EmploymentCategory = employmentCategory;
        }

        public List<KeyValuePair<EmploymentCategory, string>> GetEmploymentCategory()
        {
            return new List<KeyValuePair<EmploymentCategory, string>>{
                                                                     new KeyValuePair<EmploymentCategory, string>(EmploymentCategory.WorkingHolidayMaker, EmploymentCategory.WorkingHolidayMaker.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<EmploymentCategory, string>(EmploymentCategory.Other, EmploymentCategory.Other.GetLocalisedText(ProductProfile))
                                                                 };
        }

        public List<KeyValuePair<EmploymentStatus, string>> GetEmploymentStatusList()
        {
            return new List<KeyValuePair<EmploymentStatus, string>>{
                                                                     new KeyValuePair<EmploymentStatus, string>(EmploymentStatus.Current, EmploymentStatus.Current.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<EmploymentStatus, string>(EmploymentStatus.Ceased, EmploymentStatus.Ceased.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<EmploymentStatus, string>(EmploymentStatus.Deceased, EmploymentStatus.Deceased.GetLocalisedText(ProductProfile)),
                                                                     new KeyValuePair<EmploymentStatus, string>(EmploymentStatus.Stood_Down, EmploymentStatus.Stood_Down.GetLocalisedText(ProductProfile))
                                                                 };
        }

        /// <summary>
        /// The values are PaySlipDeliveryOptions, but their labels come from the matching
        /// UIDocumentAction members' localised text.
        /// </summary>
        public List<KeyValuePair<PaySlipDeliveryOptions, string>> GetDeliveryTypeList()
        {
            return new List<KeyValuePair<PaySlipDeliveryOptions, string>>
                {
                    new KeyValuePair<PaySlipDeliveryOptions, string>(PaySlipDeliveryOptions.Off, UIDocumentAction.Off.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<PaySlipDeliveryOptions, string>(PaySlipDeliveryOptions.Print,UIDocumentAction.Print.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<PaySlipDeliveryOptions, string>(PaySlipDeliveryOptions.Email,UIDocumentAction.Email.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<PaySlipDeliveryOptions, string>(PaySlipDeliveryOptions.EmailPdf,UIDocumentAction.EmailPdf.GetLocalisedText(ProductProfile))
                };
        }

        public List<KeyValuePair<IncomeStreamOptions, string>> GetIncomeStreamList()
        {
            return new List<KeyValuePair<IncomeStreamOptions, string>>
                {
                    new KeyValuePair<IncomeStreamOptions, string>(IncomeStreamOptions.NoneSelected, IncomeStreamOptions.NoneSelected.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<IncomeStreamOptions, string>(IncomeStreamOptions.SalaryOrWages, IncomeStreamOptions.SalaryOrWages.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<IncomeStreamOptions, string>(IncomeStreamOptions.JobSeekerPayment, IncomeStreamOptions.JobSeekerPayment.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<IncomeStreamOptions, string>(IncomeStreamOptions.Other, IncomeStreamOptions.Other.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<IncomeStreamOptions, string>(IncomeStreamOptions.Superannuation, IncomeStreamOptions.Superannuation.GetLocalisedText(ProductProfile)),
                };
        }

        /// <summary>
        /// Passes through the country names from CountryResourceHelper unchanged.
        /// </summary>
        public List<string> ValidCountryNames => CountryResourceHelper.ValidCountryNames;

        /// <summary>
        /// Builds the pay history period choices in display order: selected period, year and
        /// financial year options, then the month-to-date entries.
        /// </summary>
        public List<KeyValuePair<PayrollReportPeriod, string>> PopulatePayHistoryPeriodList()
        {
            return new List<KeyValuePair<PayrollReportPeriod, string>>{
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.SelectedPeriod, PayrollReportPeriod.SelectedPeriod.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.YearToDate, PayrollReportPeriod.YearToDate.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.FinancialYearToDate, PayrollReportPeriod.FinancialYearToDate.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.PrevYearToDate, PayrollReportPeriod.PrevYearToDate.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.PrevFinancialYear, PayrollReportPeriod.PrevFinancialYear.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.MonthToDate, PayrollReportPeriod.MonthToDate.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month2Date, PayrollReportPeriod.Month2Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month3Date, PayrollReportPeriod.Month3Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month4Date, PayrollReportPeriod.Month4Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month5Date, PayrollReportPeriod.Month5Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month6Date, PayrollReportPeriod.Month6Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month7Date, PayrollReportPeriod.Month7Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month8Date, PayrollReportPeriod.Month8Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month9Date, PayrollReportPeriod.Month9Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month10Date, PayrollReportPeriod.Month10Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month11Date, PayrollReportPeriod.Month11Date.GetLocalisedText(ProductProfile)),
                                                                          new KeyValuePair<PayrollReportPeriod, string>(PayrollReportPeriod.Month12Date, PayrollReportPeriod.Month12Date.GetLocalisedText(ProductProfile))
                                                                     };
        }

        /// <summary>
        /// False when company preferences are not available, otherwise the preference's own
        /// TrackCategories value.
        /// </summary>
        public bool UseCategoryTracking => CompanyPreferences != null && CompanyPreferences.TrackCategories;

        /// <summary>
        /// Must be called before the first read of PayrollSettings to take effect. After that it
        /// still replaces the cached settings for later reads.
        /// </summary>
        public void InjectPayrollSettings(IPayrollSettings payrollSettings)
        {
            _payrollSettings = payrollSettings;
        }
        /// <summary>
        /// Returns the injected settings if present. Otherwise it loads them once from the settings
        /// service and caches them.
        /// </summary>
        public IPayrollSettings PayrollSettings => _payrollSettings ?? (_payrollSettings = Context.CreateService<IPayrollSettingsService>().GetPayrollSettings());
        /// <summary>
        /// With no settings it derives the payroll year from today's client date. Otherwise it uses
        /// the stored CurrentYear.
        /// </summary>
        public int CurrentPayrollYear => PayrollSettings == null ? DateUtility.GetPayrollYear(DateUtility.TodayForClient()) : PayrollSettings.CurrentYear;
        /// <summary>
        /// Both branches end in DateUtility.PayrollYearEndDate. The fallback passes today's
        /// calendar year, while the other branch passes the settings' CurrentYear.
        /// </summary>
        public DateTime PayrollYearEndDate => PayrollSettings == null ? DateUtility.PayrollYearEndDate(DateUtility.TodayForClient().Year) : DateUtility.PayrollYearEndDate(PayrollSettings.CurrentYear);
        public void PreInitializePaySlipEmail(string email)
        {
            DataRecord.PaySlipEmail = email;
        }

        public void PreInitializeEmploymentBasis(StpEmploymentBasis employmentBasis)
        {
            DataRecord.StpEmploymentBasis = employmentBasis;
        }

        /// <summary>
        /// Delegates to the details service for a new accrual for the given category and payroll
        /// year.
        /// </summary>
        public IEmployeePayrollDetailsEntitlementAccrual GetNewEntitlementAccruals(int payrollCategoryId, int payrollYear)
        {
            return ObjectService.GetNewEntitlementAccrual(payrollCategoryId, payrollYear);
        }

        /// <summary>
        /// Every GetNew...PayrollDetailLine method below follows this pattern. The service creates
        /// a blank business line, the selected category summary's Id is stored as that line's
        /// category id, and SetupUIModel prepares the UI wrapper before it is returned.
        /// </summary>
        public UIEmployeePayrollDetailsSalaryLine GetNewSalaryWagesPayrollDetailLine(UIWagesPayrollCategorySummary displayLine)
        {
            // The braces below only form a plain block scope around the category id assignment.
            var uiLine = new UIEmployeePayrollDetailsSalaryLine(ObjectService.GetNewSalaryLine());
            {
                uiLine.BusinessObject.SalaryWagesPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        /// <summary>
        /// Same pattern for hourly wage lines. The category id is set on
        /// HourlyWagesPayrollCategoryId.
        /// </summary>
        public UIEmployeePayrollDetailsHourlyLine GetNewHourlyWagesPayrollDetailLine(UIWagesPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsHourlyLine(ObjectService.GetNewHourlyLine());
            {
                uiLine.BusinessObject.HourlyWagesPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        /// <summary>
        /// Same pattern for tax lines, using the taxes category summary's Id.
        /// </summary>
        public UIEmployeePayrollDetailsTaxLine GetNewTaxesPayrollDetailLine(UITaxesPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsTaxLine(ObjectService.GetNewTaxLine());
            {
                uiLine.BusinessObject.TaxPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        /// <summary>
        /// Standard deduction line. The user-defined variant below differs only in the service call
        /// and the UI type.
        /// </summary>
        public UIEmployeePayrollDetailsDeductionLine GetNewDeductionPayrollDetailLine(UIDeductionPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsDeductionLine(ObjectService.GetNewDeductionLine());
            {
                uiLine.BusinessObject.DeductionPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        public UIEmployeePayrollDetailsUserDefinedDeductionLine GetNewUserDefinedDeductionPayrollDetailLine(UIDeductionPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsUserDefinedDeductionLine(ObjectService.GetNewUserDefinedDeductionLine());
            {
                uiLine.BusinessObject.DeductionPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        /// <summary>
        /// Expense line built with the shared pattern.
        /// </summary>
        public UIEmployeePayrollDetailsExpenseLine GetNewExpensePayrollDetailLine(UIExpensePayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsExpenseLine(ObjectService.GetNewExpenseLine());
            {
                uiLine.BusinessObject.ExpensePayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        /// <summary>
        /// Standard entitlement line. The user-defined variant below sets the same
        /// EntitlementPayrollCategoryId.
        /// </summary>
        public UIEmployeePayrollDetailsEntitlementLine GetNewEntitlementPayrollDetailLine(UIEntitlementPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsEntitlementLine(ObjectService.GetNewEntitlementLine());
            {
                uiLine.BusinessObject.EntitlementPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        public UIEmployeePayrollDetailsUserDefinedEntitlementLine GetNewUserDefinedEntitlementPayrollDetailLine(UIEntitlementPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsUserDefinedEntitlementLine(ObjectService.GetNewUserDefinedEntitlementLine());
            {
                uiLine.BusinessObject.EntitlementPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        /// <summary>
        /// The superannuation builders come in pairs, standard and user-defined, for expense,
        /// before-tax deduction and after-tax deduction. Each pair sets the same category id
        /// property.
        /// </summary>
        public UIEmployeePayrollDetailsSuperannuationExpenseLine GetNewSuperannuationExpensePayrollDetailLine(UISuperannuationPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsSuperannuationExpenseLine(ObjectService.GetNewSuperannuationExpenseLine());
            {
                uiLine.BusinessObject.SuperannuationExpensePayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        public UIEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine GetNewUserDefinedSuperannuationExpensePayrollDetailLine(UISuperannuationPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine(ObjectService.GetNewUserDefinedSuperannuationExpenseLine());
            {
                uiLine.BusinessObject.SuperannuationExpensePayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        public UIEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine GetNewSuperannuationDeductionBeforeTaxPayrollDetailLine(UISuperannuationPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine(ObjectService.GetNewSuperannuationDeductionBeforeTaxLine());
            {
                uiLine.BusinessObject.SuperannuationDeductionBeforeTaxPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        public UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine GetNewUserDefinedSuperannuationDeductionBeforeTaxPayrollDetailLine(UISuperannuationPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine(ObjectService.GetNewUserDefinedSuperannuationDeductionBeforeTaxLine());
            {
                uiLine.BusinessObject.SuperannuationDeductionBeforeTaxPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        public UIEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine GetNewSuperannuationDeductionAfterTaxPayrollDetailLine(UISuperannuationPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine(ObjectService.GetNewSuperannuationDeductionAfterTaxLine());
            {
                uiLine.BusinessObject.SuperannuationDeductionAfterTaxPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        public UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine GetNewUserDefinedSuperannuationDeductionAfterTaxPayrollDetailLine(UISuperannuationPayrollCategorySummary displayLine)
        {
            var uiLine = new UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine(ObjectService.GetNewUserDefinedSuperannuationDeductionAfterTaxLine());
            {
                uiLine.BusinessObject.SuperannuationDeductionAfterTaxPayrollCategoryId = displayLine.Id;
            }
            SetupUIModel(uiLine);

            return uiLine;
        }

        /// <summary>
        /// Created from the context on first read and reused afterwards.
        /// </summary>
        public IPresentationPayrollService PresentationPayrollService => _presentationPayrollService ?? (_presentationPayrollService = Context.CreateService<IPresentationPayrollService>());

        /// <summary>
        /// Ignores null cards and cards that are not employees. Otherwise it wraps the card's
        /// business object, cast to IEmployee, in a UIEmployee model and sets it as the record's
        /// employee.
        /// </summary>
        public void SetNewEmployee(UICard card)
        {
            if (card == null)
                return;
            if (card.Type != CardType.Employee)
                return;
            UIEmployee employee = ConstructUIModel<IEmployee, UIEmployee>(card.BusinessObject as IEmployee);
            DataRecord.Employee = employee;
        }


        /// <summary>
        /// The activity slip and timesheet services are created on first read and then reused.
        /// </summary>
        public IIntActivitySlipService ActivitySlipService => _activitySlipService ?? (_activitySlipService = Context.CreateService<IIntActivitySlipService>());

        public IIntTimesheetEntryService TimesheetEntryService => _timesheetEntryService ?? (_timesheetEntryService = Context.CreateService<IIntTimesheetEntryService>());

        public bool WasOnboardedWithFlare { get; set; }

        /// <summary>
        /// Asks the helper for the employee's super choice form and returns quietly when it gives
        /// null. Otherwise it decodes the base64 content to a file in the temp folder and passes
        /// the path to Process.Start. Example: employee id 42 writes "42-superchoice.pdf". Each
        /// call overwrites the earlier file for that employee, and a malformed base64 string throws
        /// FormatException.
        /// </summary>
        public void DownloadAndViewEmployeeSuperChoiceForm()
        {
            var employeeId = DataRecord.EmployeeId;
            var result = FlareHelper.RetrieveEmployeeSuperFormPdf(DataRecord.IsNew, employeeId);
            if (result == null)
                return;
            var filePath = Path.Combine(Path.GetTempPath(), $"{employeeId}-superchoice.pdf");
            File.WriteAllBytes(filePath, Convert.FromBase64String(result.SuperFormBase64));

            Process.Start(filePath);
        }

        /// <summary>
        /// Same flow as the super choice download, using the onboarding snapshot content and a
        /// "-snapshot.pdf" file name.
        /// </summary>
        public void DownloadAndViewEmployeeSelfOnboardingSnapshot()
        {
            var employeeId = DataRecord.EmployeeId;
            var result = FlareHelper.RetrieveEmployeeSnapshotPdf(DataRecord.IsNew, employeeId);
            if (result == null)
                return;
            var filePath = Path.Combine(Path.GetTempPath(), $"{employeeId}-snapshot.pdf");
            File.WriteAllBytes(filePath, Convert.FromBase64String(result.SnapshotPdfBase64));

            Process.Start(filePath);
        }

        /// <summary>
        /// Must run when the tab loads, before any edits. The value captured here is the baseline
        /// that HandleStandardPayHoursReverting compares against and can restore.
        /// </summary>
        public void FetchInitialValueWhenLoadingTab()
        {
            InitialStandardPayHours = GetStandardPayHours();
        }

        /// <summary>
        /// Finds the first hourly line whose category is the record's base hourly wages category
        /// and returns its Hours. It returns null when no such line exists.
        /// </summary>
        private decimal? GetStandardPayHours()
        {
            return DataRecord.StandardPayList
                .OfType<UIEmployeePayrollDetailsHourlyLine>()
                .FirstOrDefault(x => x.PayrollCategoryId == DataRecord.BaseHourlyWages.Id)?.Hours;
        }

        /// <summary>
        /// Offers to revert only when four things hold: the card is in edit mode, pay basis is
        /// hourly, a baseline was captured, and something changed. Something changed means the
        /// weekly hours differ from the baseline and the hourly rate or pay frequency is dirty. The
        /// dialog is last in the &amp;&amp; chain, so it is shown only when all the other checks
        /// pass. Example: baseline 38, weekly hours now 40, rate dirty, and the user returns OK, so
        /// the base hourly line goes back to 38.
        /// </summary>
        public virtual void HandleStandardPayHoursReverting()
        {
            var isInEditMode = EntInfo.Mode == EditMode.Edit;
            var isHourlyBasis = DataRecord.PayBasis == EmployeePayBasis.Hourly;
            var initialValueNotSet = !InitialStandardPayHours.HasValue;
            // Counts as no change when the weekly hours equal the baseline, or when neither the
            // hourly rate nor the pay frequency is dirty.
            var noChanges = DataRecord.HoursInWeeklyPayPeriod == InitialStandardPayHours
                            || (!DataRecord.IsHourlyRateDirty
                            && !DataRecord.IsPayFrequencyDirty);

            if (isInEditMode && isHourlyBasis && !initialValueNotSet && !noChanges
                && ShowStandardPayHoursMessage() == DialogResult.OK)
            {
                SetStandardPayHours(InitialStandardPayHours.Value);
            }
        }

        /// <summary>
        /// Returns an empty sequence when there is no record or no stored employee. Otherwise it
        /// asks the service for the employee's calculated history, passing 0 as the second
        /// argument.
        /// </summary>
        public IEnumerable<IEmployeePayrollCategoryRegisters> GetCalculatedPayHistory()
        {
            if (DataRecord == null || DataRecord.EmployeeId == 0)
            {
                return Enumerable.Empty<IEmployeePayrollCategoryRegisters>();
            }

            return ObjectService.GetCalculatedPayHistory(DataRecord.EmployeeId, 0);
        }

        /// <summary>
        /// Uses the same guard as GetCalculatedPayHistory, then sets the container flag before
        /// recalculating, so this call returns reset history.
        /// </summary>
        public IEnumerable<IEmployeePayrollCategoryRegisters> ResetPayHistory()
        {
            if (DataRecord == null || DataRecord.EmployeeId == 0)
            {
                return Enumerable.Empty<IEmployeePayrollCategoryRegisters>();
            }

            var employeePayrollDetilsContainer = Context.GetContainerObject(DataRecord.EmployeeId);
            employeePayrollDetilsContainer.ShouldResetPayHistory = true; // Used as a flag to reset on next GetCalculatedPayHistory

            return GetCalculatedPayHistory();
        }

        /// <summary>
        /// Returns an empty string for null. Otherwise it rounds to three decimals and prints with
        /// up to three decimals, dropping trailing zeros: 37.5 prints "37.5", 38.000 prints "38",
        /// and 7.12345 prints "7.123". Math.Round on a decimal rounds midpoints to even.
        /// </summary>
        private string FormatNumber(decimal? number)
        {
            if (!number.HasValue)
                return "";

            var rounded = Math.Round(number.Value, 3);
            return string.Format("{0:0.###}", rounded);
        }

        /// <summary>
        /// Fills the localised confirmation text with the baseline hours and the current weekly
        /// hours, both passed through FormatNumber. It returns whichever DialogResult the alert
        /// gives back.
        /// </summary>
        private DialogResult ShowStandardPayHoursMessage()
        {
            var baseHourlyPayAmount = InitialStandardPayHours;
            var hoursPerWeek = DataRecord.HoursInWeeklyPayPeriod;
            var hourlyRateMessage = string.Format(Languages.UpdateHourlyRate_ConfirmationAlert, FormatNumber(baseHourlyPayAmount), FormatNumber(hoursPerWeek));

            return _messageBoxAlert.Show(MessageBoxAlertType.Information,
                                        hourlyRateMessage,
                                        "Updating pay details",
                                        MessageBoxAlertButtons.OkCancel,
                                        "Keep Current",
                                        null,
                                        "Revert To Default");
        }

        /// <summary>
        /// Puts the given hours on the base hourly wages line. Every other hourly line recalculates
        /// its amount. StandardPayList raises a single list-changed notification after the loop, so
        /// bound views refresh once.
        /// </summary>
        private void SetStandardPayHours(decimal baseHourly)
        {
            foreach (var line in DataRecord.StandardPayList.OfType<UIEmployeePayrollDetailsHourlyLine>())
            {
                if (line.PayrollCategoryId == DataRecord.BaseHourlyWages.Id)
                {
                    line.Hours = baseHourly;
                }
                else // All the other line amounts depend on the Hours field, so they have to be updated
                {
                    line.RecalculateAmount();
                }
            }

            DataRecord.StandardPayList.InvokeListChanged();
        }

        /// <summary>
        /// Wages summaries for the card. It passes its category interface types and the context to
        /// the base. DoWork removes final-pay categories, matched by description, from the list the
        /// service returns.
        /// </summary>
        public class EmployeePayrollDetailsWagesControllerView : SimplePresentationController<IPresentationPayrollService, UIWagesPayrollCategorySummary, PresentationPayrollCategorySummary>
        {
            internal EmployeePayrollDetailsWagesControllerView(EmployeePayrollDetailsController parent)
                : base(parent.Context, typeof(IWagesPayrollCategory), typeof(IPayrollCategory), typeof(PresentationPayrollCategorySummary))
            {
            }

            protected override void DoWork(DoWorkEventArgs e)
            {
                // The summary is cast to the object-side summary type to read its Description. The
                // Where is deferred, so filtering happens when the result is enumerated.
                e.Result = ObjectService.GetWagesPayrollCategorySummary()
                                        .Where(p => !FinalPayPayrollCategories.Contains(((ObjectPayrollCategorySummary)p).Description));
            }

            /// <summary>
            /// Descriptions are matched exactly and case-sensitively by List.Contains. A category
            /// whose description differs in any character stays in the list.
            /// </summary>
            private static readonly List<string> FinalPayPayrollCategories =
                new List<string>
                {
                    "FP: Unused AL - A (R)",
                    "FP: AL Loading Lump Sum A (R)",
                    "FP: Unused AL - ULT",
                    "FP: AL Loading - ULT",
                    "FP: Unused LSL - Lump Sum B",
                    "FP: Unused LSL - Lump Sum A (R)",
                    "FP: Unused LSL - Lump Sum A (T)",
                    "FP: Unused LSL - ULT"
                };
        }

        /// <summary>
        /// Loads the taxes payroll category summary as returned by the service, with no filtering.
        /// </summary>
        public class EmployeePayrollDetailsTaxesControllerView : SimplePresentationController<IPresentationPayrollService, UITaxesPayrollCategorySummary, ITaxesPayrollCategorySummary>
        {
            internal EmployeePayrollDetailsTaxesControllerView(EmployeePayrollDetailsController parent)
                : base(parent.Context, typeof(ITaxPayrollCategory), typeof(IPayrollCategory), typeof(ITaxesPayrollCategorySummary))
            {
            }

            protected override void DoWork(DoWorkEventArgs e)
            {
                e.Result = ObjectService.GetTaxesPayrollCategorySummary();
            }
        }

        /// <summary>
        /// Loads the deduction payroll category summary unchanged.
        /// </summary>
        public class EmployeePayrollDetailsDeductionControllerView : SimplePresentationController<IPresentationPayrollService, UIDeductionPayrollCategorySummary, IDeductionPayrollCategorySummary>
        {
            internal EmployeePayrollDetailsDeductionControllerView(EmployeePayrollDetailsController parent)
                : base(parent.Context, typeof(IDeductionPayrollCategory), typeof(IPayrollCategory), typeof(IDeductionPayrollCategorySummary))
            {
            }

            protected override void DoWork(DoWorkEventArgs e)
            {
                e.Result = ObjectService.GetDeductionPayrollCategorySummary();
            }
        }

        /// <summary>
        /// Loads the expense payroll category summary unchanged.
        /// </summary>
        public class EmployeePayrollDetailsExpenseControllerView : SimplePresentationController<IPresentationPayrollService, UIExpensePayrollCategorySummary, IExpensePayrollCategorySummary>
        {
            internal EmployeePayrollDetailsExpenseControllerView(EmployeePayrollDetailsController parent)
                : base(parent.Context, typeof(IExpensePayrollCategory), typeof(IPayrollCategory), typeof(IExpensePayrollCategorySummary))
            {
            }

            protected override void DoWork(DoWorkEventArgs e)
            {
                e.Result = ObjectService.GetExpensePayrollCategorySummary();
            }
        }

        /// <summary>
        /// Keeps a reference to the parent because the summary it loads depends on the parent's
        /// current record.
        /// </summary>
        public class EmployeePayrollDetailsEntitlementControllerView : SimplePresentationController<IPresentationPayrollService, UIEntitlementPayrollCategorySummary, IEntitlementsPayrollCategorySummary>
        {
            private readonly EmployeePayrollDetailsController _parentController;

            internal EmployeePayrollDetailsEntitlementControllerView(EmployeePayrollDetailsController parent)
                : base(parent.Context, typeof(IEntitlementPayrollCategory), typeof(IPayrollCategory), typeof(IEntitlementsPayrollCategorySummary))
            {
                _parentController = parent;
            }

            protected override void DoWork(DoWorkEventArgs e)
            {
                // A new record gets the plain entitlements summary. An existing record gets the
                // current payroll year's entitlements with accruals, looked up by the record's own
                // Id rather than its EmployeeId.
                e.Result = _parentController.DataRecord.IsNew
                    ? ObjectService.GetEntitlementsPayrollCategorySummary()
                    : ObjectService.GetCurrentPayrollYearEntitlementsWithAccrualsSummary(_parentController.DataRecord.Id);
            }
        }

        /// <summary>
        /// Passes the three superannuation category interfaces plus the common superannuation one
        /// to the base, so one view covers expense, before-tax and after-tax categories. DoWork
        /// loads the combined superannuation summary unchanged.
        /// </summary>
        public class EmployeePayrollDetailsSuperannuationControllerView : SimplePresentationController<IPresentationPayrollService, UISuperannuationPayrollCategorySummary, ISuperannuationPayrollCategorySummary>
        {
            internal EmployeePayrollDetailsSuperannuationControllerView(EmployeePayrollDetailsController parent)
                : base(parent.Context, typeof(ISuperannuationExpensePayrollCategory), typeof(ISuperannuationDeductionBeforeTaxPayrollCategory), typeof(ISuperannuationDeductionAfterTaxPayrollCategory), typeof(ISuperannuationPayrollCategory), typeof(ISuperannuationPayrollCategorySummary))
            {
            }

            protected override void DoWork(DoWorkEventArgs e)
            {
                e.Result = ObjectService.GetSuperannuationPayrollCategorySummary();
            }
        }
    }
}
