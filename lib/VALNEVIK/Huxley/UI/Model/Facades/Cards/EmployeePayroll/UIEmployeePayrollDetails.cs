/*
 * Presents an employee's payroll details entity to the payroll tab. Most properties write straight
 * through to the entity and then raise a change notice, while pay frequency and hourly rate also
 * raise dirty flags. The standard pay lines are wrapped lazily into typed line facades, each
 * chosen by category type and by the hourly or user-defined flag, and they are rebuilt when a new
 * entity is injected or on reset. Pay history arrives separately through
 * InjectEmployeePayrollCategoryRegisters, which keeps the entities and wraps them.
 * ResetRegistersAndStandardPayList rewraps both lists from what is held and clears the dirty
 * flags.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    /// <summary>
    /// An employee's payroll details on the card's payroll tab: how the employee is paid, the
    /// standard pay lines of every kind, and the pay history of this payroll year once loaded.
    /// </summary>
    public class UIEmployeePayrollDetails : UIEntity<IEmployeePayrollDetails>
    {
        /// <summary>
        /// Cache of the wrapped standard pay. Null means StandardPayList builds it on its next
        /// read, and InjectBusinessObject sets it back to null.
        /// </summary>
        private UIEmployeePayrollDetailsLineList _standardPayList;
        /// <summary>
        /// Register entities from the last injection, kept so that a reset can wrap them afresh. It
        /// starts empty, so a reset before any injection yields an empty history list.
        /// </summary>
        private List<IEmployeePayrollCategoryRegisters> _registers = new List<IEmployeePayrollCategoryRegisters>();
        /// <summary>
        /// Cached result of BaseHourlyWages. It is filled on first read and never cleared, so later
        /// changes to settings or categories are not seen by this instance.
        /// </summary>
        private IWagesPayrollCategory _baseHourlyWages;

        public UIEmployeePayrollDetails()
        {
        }

        public UIEmployeePayrollDetails(IEmployeePayrollDetails details) : base(details)
        {
        }

        public bool IsNew => BusinessObject.IsNew;

        public UIEmployee Employee { get; set; }

        /// <summary>
        /// Set by every PayFrequency assignment, even one of the same value. It is cleared only by
        /// ResetRegistersAndStandardPayList.
        /// </summary>
        public bool IsPayFrequencyDirty { get; private set; }

        /// <summary>
        /// Behaves like IsPayFrequencyDirty, but is set by HourlyRate assignments.
        /// </summary>
        public bool IsHourlyRateDirty { get; private set; }

        /// <summary>
        /// Becomes true on the first InjectEmployeePayrollCategoryRegisters call and is never set
        /// back to false here.
        /// </summary>
        public bool IsPayHistoryDataLoaded { get; private set; }

        /// <summary>The record's lines: the standard pay (listed before the pay history, so a screen shows it as the record's lines).</summary>
        public UIEmployeePayrollDetailsLineList StandardPayList => _standardPayList ?? (_standardPayList = BuildStandardPayList());

        /// <summary>
        /// Injection and reset replace this list rather than updating it, and the setter raises no
        /// change notice. A bound view must therefore pick up the new list instance itself.
        /// </summary>
        public List<UIEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegistersUIList { get; private set; } = new List<UIEmployeePayrollCategoryRegisters>();

        /// <summary>The wages category of the employee's base hourly rate: the file's default, else its first hourly category at the plain rate.</summary>
        public IWagesPayrollCategory BaseHourlyWages
        {
            get
            {
                if (_baseHourlyWages == null)
                {
                    // Both services are created only on the first read, because the result is
                    // cached afterwards.
                    var wages = Context.CreateService<IIntWagesPayrollCategoryService>(false);
                    var defaultId = Context.CreateService<IPayrollSettingsService>(false).GetPayrollSettings().DefaultHourlyWagesPayrollCategoryId;
                    // A null from the default-id lookup falls through to the hourly categories,
                    // sorted so that those with rate multiplier 1 come first. LINQ ordering is
                    // stable, so for A at 1.5, B at 1 and C at 1 in that order, B is picked. With
                    // no hourly category at all, the service's new item is used.
                    _baseHourlyWages = wages.GetItemById(defaultId)
                        ?? wages.GetAllItems().Where(c => c.WageType == WagePayrollCategoryType.Hourly).OrderByDescending(c => c.HourlyRateMultiplier == 1m).FirstOrDefault()
                        ?? wages.GetNewItem();
                }
                return _baseHourlyWages;
            }
        }

        public EmployeePayBasis PayBasis
        {
            get { return BusinessObject.PayBasis; }
            set
            {
                BusinessObject.PayBasis = value;
                OnPropertyChanged(nameof(PayBasis));
            }
        }

        public FrequencyOfPay PayFrequency
        {
            get { return BusinessObject.PayFrequency; }
            set
            {
                BusinessObject.PayFrequency = value;
                // The flag is raised before the notice, so a handler of the notice already sees
                // IsPayFrequencyDirty as true.
                IsPayFrequencyDirty = true;
                OnPropertyChanged(nameof(PayFrequency));
            }
        }

        public decimal AnnualSalary
        {
            get { return BusinessObject.AnnualSalary; }
            set
            {
                BusinessObject.AnnualSalary = value;
                OnPropertyChanged(nameof(AnnualSalary));
            }
        }

        public decimal HourlyRate
        {
            get { return BusinessObject.HourlyRate; }
            set
            {
                BusinessObject.HourlyRate = value;
                // As with PayFrequency, the flag is set before the notice. Changing the rate here
                // does not touch the Rate or Amount of any hourly line.
                IsHourlyRateDirty = true;
                OnPropertyChanged(nameof(HourlyRate));
            }
        }

        public decimal? HoursInWeeklyPayPeriod
        {
            get { return BusinessObject.HoursInWeeklyPayPeriod; }
            set
            {
                BusinessObject.HoursInWeeklyPayPeriod = value;
                OnPropertyChanged(nameof(HoursInWeeklyPayPeriod));
            }
        }

        /// <summary>The employee's tax file number, which the pay's tax is worked out by.</summary>
        public string TaxFileNumber
        {
            get { return BusinessObject.TaxFileNumber; }
            set
            {
                BusinessObject.TaxFileNumber = value;
                OnPropertyChanged(nameof(TaxFileNumber));
            }
        }

        public int? TaxTableId
        {
            get { return BusinessObject.TaxTableId; }
            set
            {
                BusinessObject.TaxTableId = value;
                OnPropertyChanged(nameof(TaxTableId));
            }
        }

        /// <summary>The superannuation fund the employee's super is paid into.</summary>
        public int? SuperannuationFundId
        {
            get { return BusinessObject.SuperannuationFundId; }
            set
            {
                BusinessObject.SuperannuationFundId = value;
                OnPropertyChanged(nameof(SuperannuationFundId));
            }
        }

        public StpEmploymentBasis StpEmploymentBasis
        {
            get { return BusinessObject.StpEmploymentBasis; }
            set
            {
                BusinessObject.StpEmploymentBasis = value;
                OnPropertyChanged(nameof(StpEmploymentBasis));
            }
        }

        public EmploymentCategory EmploymentCategory
        {
            get { return BusinessObject.EmploymentCategory; }
            set
            {
                BusinessObject.EmploymentCategory = value;
                OnPropertyChanged(nameof(EmploymentCategory));
            }
        }

        public EmploymentStatus EmploymentStatus
        {
            get { return BusinessObject.EmploymentStatus; }
            set
            {
                BusinessObject.EmploymentStatus = value;
                OnPropertyChanged(nameof(EmploymentStatus));
            }
        }

        public PaySlipDeliveryOptions PaySlipDelivery
        {
            get { return BusinessObject.PaySlipDelivery; }
            set
            {
                BusinessObject.PaySlipDelivery = value;
                OnPropertyChanged(nameof(PaySlipDelivery));
            }
        }

        public string PaySlipEmail
        {
            get { return BusinessObject.PaySlipEmail; }
            set
            {
                BusinessObject.PaySlipEmail = value;
                OnPropertyChanged(nameof(PaySlipEmail));
            }
        }

        public int EmployeeId
        {
            get { return BusinessObject.EmployeeId; }
            set
            {
                BusinessObject.EmployeeId = value;
                OnPropertyChanged(nameof(EmployeeId));
            }
        }

        /// <summary>
        /// Stores the pay history and marks it loaded. Calling it again replaces the earlier
        /// registers entirely.
        /// </summary>
        public void InjectEmployeePayrollCategoryRegisters(IEnumerable<IEmployeePayrollCategoryRegisters> registers)
        {
            // ToList copies the sequence, so later changes to the caller's collection are not
            // seen. A null argument throws ArgumentNullException from LINQ.
            _registers = registers.ToList();
            // Each register gets a fresh facade, and the list property is replaced rather than
            // cleared and refilled.
            EmployeePayrollCategoryRegistersUIList = _registers.Select(r => new UIEmployeePayrollCategoryRegisters(r)).ToList();
            // This is set only after both lists are assigned, so a reader that sees true finds the
            // wrapped registers already in place.
            IsPayHistoryDataLoaded = true;
        }

        /// <summary>Lists the standard pay and the pay history again from the details and registers held.</summary>
        public void ResetRegistersAndStandardPayList()
        {
            // The list is rebuilt eagerly rather than by nulling the cache. StandardPayList then
            // returns a new list object holding new facades over the same line entities.
            _standardPayList = BuildStandardPayList();
            // New facades are built over the held registers, so any state kept only on the old
            // facades is dropped.
            EmployeePayrollCategoryRegistersUIList = _registers.Select(r => new UIEmployeePayrollCategoryRegisters(r)).ToList();
            // Both flags are cleared here and nowhere else shown. After this call, only a new
            // assignment sets them again.
            IsPayFrequencyDirty = false;
            IsHourlyRateDirty = false;
        }

        public override void InjectBusinessObject(IEmployeePayrollDetails businessObject)
        {
            // The base call comes first so that BusinessObject is already the new entity when the
            // cache is dropped.
            base.InjectBusinessObject(businessObject);
            // Dropping the cache makes the next read rebuild the standard pay from the new
            // entity's lines. Registers, dirty flags and the cached base hourly wages are kept.
            _standardPayList = null;
        }

        /// <summary>
        /// Wraps each StandardPay line in the facade for its kind, keeping the order of
        /// BusinessObject.StandardPay.
        /// </summary>
        private UIEmployeePayrollDetailsLineList BuildStandardPayList()
        {
            var list = new UIEmployeePayrollDetailsLineList(BusinessObject.StandardPay);
            foreach (var line in BusinessObject.StandardPay)
            {
                list.Add(ToUIObject(line));
            }
            return list;
        }

        /// <summary>
        /// Picks the facade by category type, then by IsHourly for wages or by IsUserDefined for
        /// every kind except tax and expense. Each arm casts the line to the matching interface,
        /// and the cast throws InvalidCastException when the line's runtime type does not implement
        /// it.
        /// </summary>
        private static IUIObject ToUIObject(IEmployeePayrollDetailsLineBase line)
        {
            switch (line.PayrollCategoryType)
            {
                case PayrollCategoryType.Wages:
                    // The IUIObject cast on one arm gives the conditional a common type, since the
                    // two facade classes differ.
                    return line.IsHourly ? new UIEmployeePayrollDetailsHourlyLine((IEmployeePayrollDetailsHourlyLine)line) : (IUIObject)new UIEmployeePayrollDetailsSalaryLine((IEmployeePayrollDetailsSalaryLine)line);
                case PayrollCategoryType.Tax:
                    return new UIEmployeePayrollDetailsTaxLine((IEmployeePayrollDetailsTaxLine)line);
                case PayrollCategoryType.Deduction:
                    return line.IsUserDefined ? new UIEmployeePayrollDetailsUserDefinedDeductionLine((IEmployeePayrollDetailsUserDefinedDeductionLine)line) : (IUIObject)new UIEmployeePayrollDetailsDeductionLine((IEmployeePayrollDetailsDeductionLine)line);
                case PayrollCategoryType.Expense:
                    return new UIEmployeePayrollDetailsExpenseLine((IEmployeePayrollDetailsExpenseLine)line);
                case PayrollCategoryType.Entitlements:
                    return line.IsUserDefined ? new UIEmployeePayrollDetailsUserDefinedEntitlementLine((IEmployeePayrollDetailsUserDefinedEntitlementLine)line) : (IUIObject)new UIEmployeePayrollDetailsEntitlementLine((IEmployeePayrollDetailsEntitlementLine)line);
                case PayrollCategoryType.SuperannuationDeductionBeforeTax:
                    return line.IsUserDefined ? new UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine((IEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine)line) : (IUIObject)new UIEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine((IEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine)line);
                case PayrollCategoryType.SuperannuationDeductionAfterTax:
                    return line.IsUserDefined ? new UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine((IEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine)line) : (IUIObject)new UIEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine((IEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine)line);
                // Every type not listed above, superannuation expense among them, takes this arm.
                // Any other category type is therefore wrapped as a superannuation expense line or
                // fails the cast.
                default:
                    return line.IsUserDefined ? new UIEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine((IEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine)line) : (IUIObject)new UIEmployeePayrollDetailsSuperannuationExpenseLine((IEmployeePayrollDetailsSuperannuationExpenseLine)line);
            }
        }
    }
}
