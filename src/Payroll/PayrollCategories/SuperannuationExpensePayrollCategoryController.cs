/*
 * Backs editing of a superannuation expense payroll category. On load, the stored
 * ContributionBasis selects the matching SuperContributionBasis for the form. The stored basis may
 * be salaries and wages, directors fees, directors management or other amount. After a secondary
 * save, employees queued on DataRecord for unlinking or linking are passed, with an expense
 * category reference, to the employee payroll details service, which is created lazily; the queues
 * are then cleared. Two list methods offer five periods each, with text localised for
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

    public class SuperannuationExpensePayrollCategoryController : BaseControllerRootEntity
        <IIntSuperannuationExpensePayrollCategoryService,
            ISuperannuationExpensePayrollCategory,
            UISuperannuationExpensePayrollCategory>
    {
        /// <summary>
        /// Stays null until the service property is first read.
        /// </summary>
        private IIntEmployeePayrollDetailsService _empPayrollService;

        /// <summary>
        /// Created on first access through Context cast to IServiceCreator; every later access
        /// returns the cached instance.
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
        /// Defaulting runs after the base load handling, so it sees the loaded ContributionBasis.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UISuperannuationExpensePayrollCategory dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            // Default the super contribution basis
            this.DefaultSuperContributionBasis(dataRecord);
        }

        /// <summary>
        /// Updates employee links for the saved expense category, keyed by the saved object's Id.
        /// </summary>
        protected override void OnSecondarySaveInitiated(IUIObject savedObject)
        {
            base.OnSecondarySaveInitiated(savedObject);
            var uiSuperExpense = savedObject as UISuperannuationExpensePayrollCategory;
            int id = uiSuperExpense.Id;

            // Add/Remove employees with this payroll category
            if (this.DataRecord.RemoveLinkedEmployees != null && this.DataRecord.AddLinkedEmployees != null)
            {
                // Runs only when both pending lists are non-null; the new ref carries this
                // category's Id and the SuperannuationExpense type.
                IBasicPayrollCategoryRef emptyPayrollDetail = this.EmpPayrollService.GetNewBasicPayrollCategoryRefVO(
                    id,
                    PayrollCategoryType.SuperannuationExpense);

                // For example, a category saved with CalculationBasis ManuallyEnter yields
                // IsUserDefined true, and any other basis yields false.
                emptyPayrollDetail.IsUserDefined =
                    uiSuperExpense.BusinessObject.CalculationBasis ==
                    SuperannuationCalculationBasis.ManuallyEnter;

                // The removal list comes before the addition list, and both are copied with ToList
                // before the call.
                this.EmpPayrollService.UpdateEmployeesWithPayrollDetailLine(
                    emptyPayrollDetail,
                    this.DataRecord.RemoveLinkedEmployees.ToList(),
                    this.DataRecord.AddLinkedEmployees.ToList());
            }

            // Clear the Add/Remove linked Employee list
            DataRecord.ResetLinkedEmployeesCache();
        }

        /// <summary>
        /// Four-way mapping from the stored basis: SalariesAndWages to BeforeTax, DirectorsFees to
        /// DirectorsFees, DirectorsManagement to DirectorsManagement, and OtherAmount to
        /// ExpenseOtherAmount. A value outside these four leaves SuperContributionBasis as loaded.
        /// </summary>
        private void DefaultSuperContributionBasis(UISuperannuationExpensePayrollCategory dataRecord)
        {
            if (dataRecord.ContributionBasis == ExpensePayrollCategoryContributionBasis.SalariesAndWages)
            {
                // Salaries and wages map to BeforeTax here, not to WithholdingWages as in the
                // after-tax controller.
                dataRecord.SuperContributionBasis = SuperannuationContributionBasis.BeforeTax;
            }
            else if (dataRecord.ContributionBasis == ExpensePayrollCategoryContributionBasis.DirectorsFees)
            {
                dataRecord.SuperContributionBasis = SuperannuationContributionBasis.DirectorsFees;
            }
            else if (dataRecord.ContributionBasis == ExpensePayrollCategoryContributionBasis.DirectorsManagement)
            {
                dataRecord.SuperContributionBasis = SuperannuationContributionBasis.DirectorsManagement;
            }
            else if (dataRecord.ContributionBasis == ExpensePayrollCategoryContributionBasis.OtherAmount)
            {
                // Uses the expense-specific ExpenseOtherAmount rather than OtherAmount or
                // BeforeTaxOtherAmount.
                dataRecord.SuperContributionBasis = SuperannuationContributionBasis.ExpenseOtherAmount;
            }
        }

        /// <summary>
        /// Five periods, Weekly through Quarterly, including SemiMonthly; each comes with
        /// ProductProfile-localised text in a newly built list.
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
        /// Matches the limit period list entry for entry, but with
        /// SuperannuationCalculationBasisPeriod values.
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
    }
}
