/*
 * Backs editing of a before-tax superannuation deduction payroll category. Loading a record always
 * forces SuperContributionBasis to BeforeTaxOtherAmount, whatever was stored. After a secondary
 * save, employees queued on DataRecord for unlinking or linking are passed, with a before-tax
 * category reference, to the employee payroll details service, which is created lazily. The queues
 * are then cleared. Two list methods supply four periods each, with text localised for
 * ProductProfile.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using VALNEVIK.Huxley.API.Enums.Payroll;
    using VALNEVIK.Huxley.API.Services.PayrollAU;
    using VALNEVIK.Huxley.API.ValueObjects;
    using VALNEVIK.Huxley.Resources;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
    using VALNEVIK.Huxley.UI.Utilities;

    public class SuperannuationDeductionBeforeTaxPayrollCategoryController : BaseControllerRootEntity
        <IIntSuperannuationDeductionBeforeTaxPayrollCategoryService,
            ISuperannuationDeductionBeforeTaxPayrollCategory,
            UISuperannuationDeductionBeforeTaxPayrollCategory>
    {
        /// <summary>
        /// Stays null until EmpPayrollService is first read.
        /// </summary>
        private IIntEmployeePayrollDetailsService _empPayrollService;

        /// <summary>
        /// Built once from Context cast to IServiceCreator and cached in the field; the cast throws
        /// if Context does not implement that interface.
        /// </summary>
        private IIntEmployeePayrollDetailsService EmpPayrollService
        {
            get
            {
                return _empPayrollService ?? (_empPayrollService =
                           ((VALNEVIK.Huxley.UI.API.Base.IServiceCreator)this.Context).CreateService
                                <IIntEmployeePayrollDetailsService>(false));
            }
        }

        /// <summary>
        /// Base load handling runs before the default is applied, so the default is the last value
        /// written to SuperContributionBasis.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UISuperannuationDeductionBeforeTaxPayrollCategory dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            // Default the super contribution basis
            this.DefaultSuperContributionBasis(dataRecord);
        }

        /// <summary>
        /// Uses the Id of the saved object to tie the pending employee changes to this category.
        /// </summary>
        protected override void OnSecondarySaveInitiated(IUIObject savedObject)
        {
            base.OnSecondarySaveInitiated(savedObject);
            var uiSuperDeductionBeforeTax = savedObject as UISuperannuationDeductionBeforeTaxPayrollCategory;

            int id = uiSuperDeductionBeforeTax.Id;

            // Add/Remove employees with this payroll category
            if (this.DataRecord.RemoveLinkedEmployees != null && this.DataRecord.AddLinkedEmployees != null)
            {
                // Reached only when both pending lists exist; if either is null, no employee is
                // updated, but the cache is still cleared afterwards.
                IBasicPayrollCategoryRef emptyPayrollDetail = this.EmpPayrollService.GetNewBasicPayrollCategoryRefVO(
                    id,
                    PayrollCategoryType.SuperannuationDeductionBeforeTax);

                // True only for a ManuallyEnter calculation basis, which is read from the saved
                // object's BusinessObject and not from DataRecord.
                emptyPayrollDetail.IsUserDefined =
                    uiSuperDeductionBeforeTax.BusinessObject.CalculationBasis ==
                    SuperannuationCalculationBasis.ManuallyEnter;

                // Removals are passed before additions, each as a new list copied from DataRecord.
                this.EmpPayrollService.UpdateEmployeesWithPayrollDetailLine(
                    emptyPayrollDetail,
                    this.DataRecord.RemoveLinkedEmployees.ToList(),
                    this.DataRecord.AddLinkedEmployees.ToList());
            }

            // Clear the Add/Remove linked Employee list
            DataRecord.ResetLinkedEmployeesCache();
        }

        /// <summary>
        /// Unlike the after-tax and expense controllers, ContributionBasis is not consulted here,
        /// so every load ends with BeforeTaxOtherAmount.
        /// </summary>
        private void DefaultSuperContributionBasis(UISuperannuationDeductionBeforeTaxPayrollCategory dataRecord)
        {
            dataRecord.SuperContributionBasis = SuperannuationContributionBasis.BeforeTaxOtherAmount;
        }

        /// <summary>
        /// Four periods in order: Weekly, Fortnightly, Monthly, Quarterly. Unlike the other two
        /// superannuation controllers, SemiMonthly is not offered.
        /// </summary>
        public List<KeyValuePair<SuperLimitBasisPeriod, string>> GetPayrollLimitBasisPeriodList()
        {
            return new List<KeyValuePair<SuperLimitBasisPeriod, string>>()
            {
                new KeyValuePair<SuperLimitBasisPeriod, string>(
                    SuperLimitBasisPeriod.Weekly, SuperLimitBasisPeriod.Weekly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperLimitBasisPeriod, string>(
                    SuperLimitBasisPeriod.Fortnightly, SuperLimitBasisPeriod.Fortnightly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperLimitBasisPeriod, string>(
                    SuperLimitBasisPeriod.Monthly, SuperLimitBasisPeriod.Monthly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperLimitBasisPeriod, string>(
                    SuperLimitBasisPeriod.Quarterly, SuperLimitBasisPeriod.Quarterly.GetLocalisedText(ProductProfile))
            };
        }

        /// <summary>
        /// The same four periods as the limit list, typed as SuperannuationCalculationBasisPeriod;
        /// a new list is built per call.
        /// </summary>
        public List<KeyValuePair<SuperannuationCalculationBasisPeriod, string>>
            GetPayrollCalculationBasisPeriodList()
        {
            return new List<KeyValuePair<SuperannuationCalculationBasisPeriod, string>>()
            {
                new KeyValuePair<SuperannuationCalculationBasisPeriod, string>(
                    SuperannuationCalculationBasisPeriod.Weekly,
                    SuperannuationCalculationBasisPeriod.Weekly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperannuationCalculationBasisPeriod, string>(
                    SuperannuationCalculationBasisPeriod.Fortnightly,
                    SuperannuationCalculationBasisPeriod.Fortnightly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperannuationCalculationBasisPeriod, string>(
                    SuperannuationCalculationBasisPeriod.Monthly,
                    SuperannuationCalculationBasisPeriod.Monthly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperannuationCalculationBasisPeriod, string>(
                    SuperannuationCalculationBasisPeriod.Quarterly,
                    SuperannuationCalculationBasisPeriod.Quarterly.GetLocalisedText(ProductProfile))
            };
        }
    }
}
