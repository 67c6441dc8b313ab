/*
 * Runs the detail screen of an hourly wages payroll category. It checks updates with the service
 * before saving, and after the save it relinks employees to the saved category. The STP category
 * value read at load time is kept so that later checks can compare against what was stored.
 * Payroll settings and the employee payroll service are created lazily and reused for the
 * controller's lifetime. The controller also supplies the STP category lists and the backfill year
 * list for the screen's dropdowns, and passes several STP phase 2 queries on to the helper.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Enums.KnowledgeBase;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.API.Entities.PayrollAU.PayrollTax;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Utilities.Feature;
using AR.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public partial class HourlyWagesPayrollCategoryController : BaseControllerRootEntity<IIntWagesPayrollCategoryService, IWagesPayrollCategory, UIHourlyWagesPayrollCategoryList, UIHourlyWagesPayrollCategory>
    {
        private readonly StpCategoryUiHelper _stpCategoryUiHelper;
        private IIntEmployeePayrollDetailsService _empPayrollService;

        /// <summary>
        /// Holds the STP phase 2 category as it was when the record loaded, so edits made on the
        /// screen do not change it.
        /// </summary>
        private STPCategory savedPayrollStp2Category { get; set; }

        public HourlyWagesPayrollCategoryController()
        {
            _stpCategoryUiHelper = new StpCategoryUiHelper();
        }

        public HourlyWagesPayrollCategoryController(StpCategoryUiHelper stpCategoryUiHelper)
        {
            // This constructor lets a caller supply the STP helper; the default constructor builds
            // its own.
            _stpCategoryUiHelper = stpCategoryUiHelper;
        }

        protected override void OnAfterDataRecordLoaded(UIHourlyWagesPayrollCategory dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            // The value falls back to Normal when there is no record or the record has no STP
            // phase 2 category.
            savedPayrollStp2Category = DataRecord?.Stp2Category ?? STPCategory.Normal;
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            var uiEntity = uiObjects.OfType<UIHourlyWagesPayrollCategory>().FirstOrDefault();
            // Only existing categories are pre-validated by the service; new ones go straight to
            // the base validation.
            if (!uiEntity.IsNew)
            {
                var entity = uiEntity.BusinessObject;
                var validationResults = ObjectService.PreUpdateValidation(entity);
                // An error-level result stops the save by throwing with every result, warnings
                // included. Lower severities let the save continue.
                if (validationResults.Any(v => v.Severity == Severity.Error))
                {
                    throw new HuxleyValidationException(validationResults);
                }
            }
            return base.SaveChangesPreValidateObjectsToSave(uiObjects);
        }

        private IIntEmployeePayrollDetailsService EmpPayrollService
        {
            get
            {
                if (_empPayrollService == null)
                {
                    // The service is created on first access and reused afterwards.
                    _empPayrollService = Context.CreateService<IIntEmployeePayrollDetailsService>();
                }
                return _empPayrollService;
            }
        }

        protected override void OnSecondarySaveInitiated(IUIObject savedObject)
        {
            base.OnSecondarySaveInitiated(savedObject);

            UIHourlyWagesPayrollCategory uiPayrollCategory = savedObject as UIHourlyWagesPayrollCategory;
            // Saved objects of any other type skip the employee relinking and the cache reset.
            if (uiPayrollCategory == null) return;

            int wagesCategoryId = uiPayrollCategory.Id;

            // Employees are updated only when both the removal and the addition lists exist.
            if (DataRecord.RemoveLinkedEmployees != null && DataRecord.AddLinkedEmployees != null)
            {
                // need this vo because the service method is expecting an IBasicPayrollCategoryRef object
                IBasicPayrollCategoryRef wagesBasicPayrollCategoryVO = EmpPayrollService.GetNewBasicPayrollCategoryRefVO(wagesCategoryId, PayrollCategoryType.Wages);
                var linkedEmployeesToRemove = DataRecord.RemoveLinkedEmployees.ToList();
                var linkedEmployeesToAdd = DataRecord.AddLinkedEmployees.ToList();
                EmpPayrollService.UpdateEmployeesWithPayrollDetailLine(wagesBasicPayrollCategoryVO, linkedEmployeesToRemove, linkedEmployeesToAdd);
            }

            // we should clear this cache because it is only used when we want to update employees after saving
            DataRecord.ResetLinkedEmployeesCache();
        }

        public int CurrentPayrollYear 
        {
            // The year is derived from today's date, so the value can change between calls made on
            // different days.
            get { return AR.Common.Utility.DateUtility.GetPayrollYear(DateTime.Today); }
        }

        private IPayrollSettings payrollSettings;

        public bool IsBaseHourlyPayrollCategory(int payrollCategoryId)
        {
            if (ReferenceEquals(payrollSettings, null))
            {
                var payrollSettingsService = Context.CreateService<IPayrollSettingsService>();
                payrollSettings = payrollSettingsService.GetPayrollSettings();
            }
            // The settings are loaded once per controller. The method returns true only when the
            // id matches the default hourly wages category id.
            return payrollSettings.DefaultHourlyWagesPayrollCategoryId == payrollCategoryId;
        }

        public IEnumerable<KeyValuePair<STPCategory, string>> GetStpCategoryList()
        {
            // Both STP lists are requested for the Wages category type and the current product
            // profile.
            return
                _stpCategoryUiHelper.GetStpCategoryList(ProductProfile, PayrollCategoryType.Wages);
        }

        public IEnumerable<KeyValuePair<STPCategory, string>> GetStp2CategoryList()
        {
            return
                _stpCategoryUiHelper.GetStp2CategoryList(ProductProfile, PayrollCategoryType.Wages);
        }

        public IEnumerable<KeyValuePair<int, string>> GetBackFillYearList(int currentPayrollYear, int NUMBER_OF_BACKFILL_YEAR)
        {
            // Each year is paired with its display text. For example, with currentPayrollYear Y
            // and a count of 3, the entries are Y-1, Y-2 and Y-3 in that order.
            var result = GenerateBackFillYearsList(currentPayrollYear, NUMBER_OF_BACKFILL_YEAR)
                .Select(x => new KeyValuePair<int, string>(x, PayrollUtility.GenerateBackFillYearText(x)))
                .ToList();

            // A blank entry with key -1 goes first, so the list always has at least one item, even
            // when no years are generated.
            result.Insert(0, new KeyValuePair<int, string>(-1, ""));
            return result;
        }

        private static IEnumerable<int> GenerateBackFillYearsList(int currentPayrollYear, int numberOfBackFillYear)
        {
            // A negative count gives no years, and a count of zero gives an empty range.
            if (numberOfBackFillYear < 0)
                return new List<int>();

            // Range starts count years back and stops just before currentPayrollYear, and the
            // years are then sorted newest first.
            return Enumerable.Range(currentPayrollYear - numberOfBackFillYear, numberOfBackFillYear).OrderByDescending(x => x).ToList();
        }

        private bool IsEditingLumpSumECategory(bool isNew, STPCategory? stpCategory)
        {
            // The result is true only for an existing record whose category is LumpSumE.
            return !isNew && stpCategory == STPCategory.LumpSumE;
        }

        public bool IsEditingOriginallyPhase2LumpSumECategory()
        {
            // A missing record counts as new, so the result is false. This check uses the phase 2
            // category saved at load time.
            return IsEditingLumpSumECategory(DataRecord?.IsNew ?? true, savedPayrollStp2Category);
        }

        public bool IsEditingPhase1LumpSumECategory()
        {
            // Unlike the phase 2 check, this one reads the phase 1 category currently on the
            // record.
            return IsEditingLumpSumECategory(DataRecord?.IsNew ?? true, DataRecord?.StpCategory);
        }

        public bool IsRegisterForStpPhase2 => _stpCategoryUiHelper.IsRegisteredForStpPhase2(Context);

        public bool IsStp2EtpPayrollCategory => _stpCategoryUiHelper.IsEtpPayrollCategory(DataRecord.Stp2Category);
    }
}
