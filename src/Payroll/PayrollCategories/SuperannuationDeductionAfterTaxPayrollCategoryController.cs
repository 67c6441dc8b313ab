/*
 * Backs editing of an after-tax superannuation deduction payroll category. When a record loads,
 * its stored ContributionBasis is turned into the SuperContributionBasis the form works with.
 * SetContributionBasisAndStpCategories turns a chosen SuperContributionBasis back into
 * ContributionBasis on DataRecord, so the two values stay paired. After a secondary save,
 * employees queued on DataRecord for unlinking or linking are passed to the employee payroll
 * details service, which is created lazily, and the queues are then cleared. The two list methods
 * supply enum values paired with text localised for ProductProfile.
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

    public class SuperannuationDeductionAfterTaxPayrollCategoryController : BaseControllerRootEntity
        <IIntSuperannuationDeductionAfterTaxPayrollCategoryService,
            ISuperannuationDeductionAfterTaxPayrollCategory,
            UISuperannuationDeductionAfterTaxPayrollCategory>
    {
        /// <summary>
        /// Backing field for EmpPayrollService; it stays null until the property is first read.
        /// </summary>
        private IIntEmployeePayrollDetailsService _empPayrollService;

        /// <summary>
        /// Created on first use from Context, which must implement IServiceCreator or the cast
        /// throws; later reads reuse the same cached instance.
        /// </summary>
        private IIntEmployeePayrollDetailsService EmpPayrollService
        {
            get
            {
                return this._empPayrollService ?? (this._empPayrollService =
                           ((VALNEVIK.Huxley.UI.API.Base.IServiceCreator)this.Context).CreateService
                                <IIntEmployeePayrollDetailsService>(false));
            }
        }

        /// <summary>
        /// The base load handling runs first, so dataRecord is populated before its
        /// ContributionBasis is read to pick a default.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UISuperannuationDeductionAfterTaxPayrollCategory dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            // Default the super contribution basis
            this.DefaultSuperContributionBasis(dataRecord);
        }

        /// <summary>
        /// Applies the pending employee link changes for the category just saved, taking the Id
        /// from savedObject rather than from DataRecord.
        /// </summary>
        protected override void OnSecondarySaveInitiated(IUIObject savedObject)
        {
            base.OnSecondarySaveInitiated(savedObject);
            var uiSuperDeductionAfterTax = savedObject as UISuperannuationDeductionAfterTaxPayrollCategory;
            int id = uiSuperDeductionAfterTax.Id;

            // Add/Remove employees with this payroll category
            if (this.DataRecord.RemoveLinkedEmployees != null && this.DataRecord.AddLinkedEmployees != null)
            {
                // Reached only when both pending lists are non-null; if either is null, no
                // employee is changed, yet the cache is still reset below. The template ref
                // carries this category's Id and its after-tax type.
                IBasicPayrollCategoryRef emptyPayrollDetail = this.EmpPayrollService.GetNewBasicPayrollCategoryRefVO(
                    id,
                    PayrollCategoryType.SuperannuationDeductionAfterTax);

                // True exactly when the saved category's CalculationBasis is ManuallyEnter; any
                // other basis gives false.
                emptyPayrollDetail.IsUserDefined =
                    uiSuperDeductionAfterTax.BusinessObject.CalculationBasis ==
                    SuperannuationCalculationBasis.ManuallyEnter;

                // ToList passes fresh copies of the pending sets, removals first and additions
                // second, so later edits to DataRecord's collections do not change this call.
                this.EmpPayrollService.UpdateEmployeesWithPayrollDetailLine(
                    emptyPayrollDetail,
                    this.DataRecord.RemoveLinkedEmployees.ToList(),
                    this.DataRecord.AddLinkedEmployees.ToList());
            }

            // Clear the Add/Remove linked Employee list
            DataRecord.ResetLinkedEmployeesCache();
        }

        /// <summary>
        /// SalariesAndWages gives WithholdingWages and OtherAmount gives OtherAmount; any other
        /// value leaves SuperContributionBasis as it was loaded.
        /// </summary>
        private void DefaultSuperContributionBasis(UISuperannuationDeductionAfterTaxPayrollCategory dataRecord)
        {
            if (dataRecord.ContributionBasis == SuperDeductionAfterTaxContributionBasis.SalariesAndWages)
            {
                dataRecord.SuperContributionBasis = SuperannuationContributionBasis.WithholdingWages;
            }
            else if (dataRecord.ContributionBasis == SuperDeductionAfterTaxContributionBasis.OtherAmount)
            {
                dataRecord.SuperContributionBasis = SuperannuationContributionBasis.OtherAmount;
            }
        }

        /// <summary>
        /// Returns five periods in a fixed order: Weekly, Fortnightly, SemiMonthly, Monthly,
        /// Quarterly. Each is paired with its ProductProfile-localised text, and a new list is
        /// built on every call.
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
                    SuperLimitBasisPeriod.SemiMonthly, SuperLimitBasisPeriod.SemiMonthly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperLimitBasisPeriod, string>(
                    SuperLimitBasisPeriod.Monthly, SuperLimitBasisPeriod.Monthly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperLimitBasisPeriod, string>(
                    SuperLimitBasisPeriod.Quarterly, SuperLimitBasisPeriod.Quarterly.GetLocalisedText(ProductProfile))
            };
        }

        /// <summary>
        /// The same five periods in the same order as the limit list, but typed as
        /// SuperannuationCalculationBasisPeriod.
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
                    SuperannuationCalculationBasisPeriod.SemiMonthly,
                    SuperannuationCalculationBasisPeriod.SemiMonthly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperannuationCalculationBasisPeriod, string>(
                    SuperannuationCalculationBasisPeriod.Monthly,
                    SuperannuationCalculationBasisPeriod.Monthly.GetLocalisedText(ProductProfile)),
                new KeyValuePair<SuperannuationCalculationBasisPeriod, string>(
                    SuperannuationCalculationBasisPeriod.Quarterly,
                    SuperannuationCalculationBasisPeriod.Quarterly.GetLocalisedText(ProductProfile))
            };
        }

        /// <summary>
        /// This reverses DefaultSuperContributionBasis, writing to DataRecord: WithholdingWages
        /// sets SalariesAndWages, and OtherAmount sets OtherAmount. For example, a record loaded as
        /// SalariesAndWages shows WithholdingWages, and choosing WithholdingWages restores
        /// SalariesAndWages.
        /// </summary>
        public void SetContributionBasisAndStpCategories(SuperannuationContributionBasis contributionBasis)
        {
            switch (contributionBasis)
            {
                case SuperannuationContributionBasis.WithholdingWages:
                    DataRecord.ContributionBasis = SuperDeductionAfterTaxContributionBasis.SalariesAndWages;
                    break;
                case SuperannuationContributionBasis.OtherAmount:
                    DataRecord.ContributionBasis = SuperDeductionAfterTaxContributionBasis.OtherAmount;
                    break;
                // Any other contribution basis, such as BeforeTax, leaves ContributionBasis
                // unchanged without error.
                default:
                    break;
            }
        }
    }
}
