/*
 * Drives the payroll screens and services against a company file opened fresh for each test. Each
 * test builds data through screen controllers or services, saves it, calls Reopen and then reads
 * it back through list, lookup or detail controllers. Controller<T> brings a controller up the way
 * a screen would. AddCategory and Add insert payroll categories straight through the services.
 * TaxTablesView and RecordingAlert record what the code under test shows or asks, and return
 * scripted answers so prompts can be declined or accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Controllers.Payroll.SuperRateChangeAssistant;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Every test owns its OpenCompanyFile in a using block, so no data is shared between tests.
    /// Reads after file.Reopen() go through new controllers and services taken from file.Context().
    /// They never go through the objects used for writing, so the test checks what the reopened
    /// file gives back.
    /// </summary>
    public class PayrollTests
    {
        /// <summary>
        /// Builds T with its parameterless constructor and initializes it with a UI context made
        /// for T. When entityInfo is null it uses EntityInfo.Empty, which is what list and lookup
        /// screens get. Detail screens pass EditMode.New for a blank record, or EditMode.Edit with
        /// the id as second argument to load a saved one. If the controller exposes a record, it is
        /// injected back before the controller is returned.
        /// </summary>
        private static T Controller<T>(OpenCompanyFile file, EntityInfo entityInfo = null) where T : VALNEVIK.Huxley.UI.Controllers.Base.BaseController, new()
        {
            var controller = new T();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo ?? EntityInfo.Empty);
            // Looked up by reflection so any controller type can pass through this helper. A
            // controller with no public DataRecord, or one whose record is not an IUIObject,
            // yields null and returns with initialization only.
            var record = controller.GetType().GetProperty("DataRecord")?.GetValue(controller) as IUIObject;
            if (record != null)
            {
                // As the screen's view does: the record shown is handed back so the load and create hooks run.
                controller.GetType().GetMethod("InvokeInjectDataRecord", new[] { typeof(IUIObject) })?.Invoke(controller, new object[] { record });
            }
            return controller;
        }

        /// <summary>
        /// Chooses the category service from the requested type and returns the new category's Id.
        /// wageType is only applied on the Wages branch. Every type without its own case falls to
        /// the default and becomes a superannuation expense category. The Superannuation value used
        /// by the list test is one such type. A fresh context is taken from the file on each call.
        /// </summary>
        private static int AddCategory(OpenCompanyFile file, string name, PayrollCategoryType type, WagePayrollCategoryType wageType = WagePayrollCategoryType.Salary)
        {
            var context = file.Context();
            switch (type)
            {
                case PayrollCategoryType.Wages:
                    return Add(context.CreateService<IIntWagesPayrollCategoryService>(), name, c => c.WageType = wageType);
                case PayrollCategoryType.Deduction:
                    return Add(context.CreateService<IIntDeductionPayrollCategoryService>(), name);
                case PayrollCategoryType.SuperannuationDeductionBeforeTax:
                    return Add(context.CreateService<IIntSuperannuationDeductionBeforeTaxPayrollCategoryService>(), name);
                case PayrollCategoryType.Tax:
                    return Add(context.CreateService<IIntTaxPayrollCategoryService>(), name);
                default:
                    return Add(context.CreateService<ISuperannuationExpensePayrollCategoryService>(), name);
            }
        }

        /// <summary>
        /// Takes the service's blank item, names it, lets the caller adjust it before insertion,
        /// and returns the Id of the inserted object. Validation failures from InsertItem are not
        /// caught here. Tests that expect HuxleyValidationException rely on it surfacing through
        /// AddCategory.
        /// </summary>
        private static int Add<T>(IBusinessObjectService<T> service, string name, Action<T> set = null) where T : class, IPayrollCategory
        {
            var category = service.GetNewItem();
            category.Name = name;
            set?.Invoke(category);
            return service.InsertItem(category).Id;
        }

        /// <summary>
        /// A tax category saved through its detail screen must come back after reopening. It must
        /// appear as a row in the taxes list, and reopening that row in Edit mode must restore its
        /// STP category.
        /// </summary>
        [Fact]
        public void A_tax_category_entered_on_its_screen_is_listed_among_the_taxes_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var detail = Controller<TaxesPayrollCategoryDetailController>(file, new EntityInfo(null, null, EditMode.New));
                detail.DataRecord.Name = "PAYG Withholding";
                detail.DataRecord.StpCategory = STPCategory.PaygWithholding;
                detail.SaveChanges(new[] { detail.DataRecord });

                file.Reopen();

                var list = Controller<TaxesPayrollCategoryController>(file);
                // Every list read in these tests switches UseWorker off before touching DataView,
                // and reads the rows in the same call.
                list.ViewController.UseWorker = false;
                // Single() also checks that the saved category is the only tax row, so no default
                // tax category is listed alongside it.
                var row = list.ViewController.DataView.Cast<UITaxesPayrollCategorySummary>().Single();
                Assert.Equal("PAYG Withholding", row.Description);
                var reopened = Controller<TaxesPayrollCategoryDetailController>(file, new EntityInfo(null, row.Id, EditMode.Edit));
                Assert.Equal(STPCategory.PaygWithholding, reopened.DataRecord.StpCategory);
            }
        }

        /// <summary>
        /// Four categories of different kinds go in. Each list must show only its own kind, and
        /// duplicate or blank names are refused.
        /// </summary>
        [Fact]
        public void Each_category_list_shows_only_its_kind_and_a_category_needs_a_name_of_its_own()
        {
            using (var file = new OpenCompanyFile())
            {
                AddCategory(file, "Base Hourly", PayrollCategoryType.Wages, WagePayrollCategoryType.Hourly);
                AddCategory(file, "Union Fees", PayrollCategoryType.Deduction);
                AddCategory(file, "Superannuation Guarantee", PayrollCategoryType.Superannuation);
                AddCategory(file, "Salary Sacrifice", PayrollCategoryType.SuperannuationDeductionBeforeTax);

                var wages = Controller<WagesPayrollCategoryController>(file);
                wages.ViewController.UseWorker = false;
                Assert.Equal(new[] { "Base Hourly" }, wages.ViewController.DataView.Cast<UIWagesPayrollCategorySummary>().Select(r => r.Description));
                var super = Controller<SuperannuationPayrollCategoryController>(file);
                super.ViewController.UseWorker = false;
                // The superannuation list holds both the before-tax super deduction and the
                // expense category, ordered by name. "Salary Sacrifice" sorts before
                // "Superannuation Guarantee" because 'a' precedes 'u'.
                Assert.Equal(new[] { "Salary Sacrifice", "Superannuation Guarantee" }, super.ViewController.DataView.Cast<UISuperannuationPayrollCategorySummary>().Select(r => r.Description));
                var deductions = Controller<DeductionPayrollCategoryController>(file);
                deductions.ViewController.UseWorker = false;
                // Only "Union Fees" is counted here, so the before-tax super deduction is kept out
                // of the deductions list.
                Assert.Single(deductions.ViewController.DataView);

                // "union fees" differs from the existing deduction only in case, so the name check
                // ignores case. A name of a single space is refused as well. These inserts run
                // after the lists are read, so the list counts above are unaffected either way.
                Assert.Throws<HuxleyValidationException>(() => AddCategory(file, "union fees", PayrollCategoryType.Deduction));
                Assert.Throws<HuxleyValidationException>(() => AddCategory(file, " ", PayrollCategoryType.Tax));
            }
        }

        /// <summary>
        /// Checks that the lookup filters by the requested kind and by wage type.
        /// </summary>
        [Fact]
        public void The_payroll_category_lookup_offers_the_kind_asked_for_and_holds_back_final_pay_categories()
        {
            using (var file = new OpenCompanyFile())
            {
                AddCategory(file, "Base Hourly", PayrollCategoryType.Wages, WagePayrollCategoryType.Hourly);
                AddCategory(file, "Base Salary", PayrollCategoryType.Wages);
                AddCategory(file, "FP: Unused AL - ULT", PayrollCategoryType.Wages, WagePayrollCategoryType.Hourly);
                AddCategory(file, "Union Fees", PayrollCategoryType.Deduction);

                var lookup = Controller<PayrollCategoriesLookupController>(file);
                // Setting PayrollCategoryType re-filters DataList. "Base Salary" is left out
                // because it is a salary category. The hourly category named "FP: Unused AL - ULT"
                // is left out too, which is the holding back the test name refers to.
                lookup.PayrollCategoryType = PayrollCategorySearchType.HourlyWagesOnly;
                Assert.Equal(new[] { "Base Hourly" }, lookup.DataList.Select(r => r.Description));
                // The new filter replaces the previous one instead of adding to it, so only the
                // deduction is offered.
                lookup.PayrollCategoryType = PayrollCategorySearchType.Deduction;
                Assert.Equal(new[] { "Union Fees" }, lookup.DataList.Select(r => r.Description));
            }
        }

        /// <summary>
        /// A classification is saved through its detail screen, and two funds go straight through
        /// the service in reverse name order.
        /// </summary>
        [Fact]
        public void Employment_classifications_and_superannuation_funds_are_listed_by_name_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var classification = Controller<EmploymentClassificationController>(file, new EntityInfo(null, null, EditMode.New));
                classification.DataRecord.Description = "Casual";
                classification.SaveChanges(new[] { classification.DataRecord });
                var funds = file.Context().CreateService<ISuperannuationFundService>();
                foreach (var name in new[] { "Zeta Super", "Alpha Super" })
                {
                    var fund = funds.GetNewItem();
                    fund.Description = name;
                    funds.InsertItem(fund);
                }

                file.Reopen();

                var classifications = Controller<EmploymentClassificationListController>(file);
                // Turned off before DataList is read, as is done for the fund list below.
                classifications.LoadDataOnBackgroundWorker = false;
                Assert.Equal(new[] { "Casual" }, classifications.DataList.Select(r => r.Description));
                var fundList = Controller<SuperannuationFundListController>(file);
                fundList.LoadDataOnBackgroundWorker = false;
                // The funds were inserted as Zeta then Alpha but come back Alpha then Zeta, so the
                // list is ordered by description and not by insertion.
                Assert.Equal(new[] { "Alpha Super", "Zeta Super" }, fundList.DataList.Select(r => r.Description));
            }
        }

        /// <summary>
        /// Two superannuation-guarantee categories start at 11%. Only the checked row whose save is
        /// confirmed may change.
        /// </summary>
        [Fact]
        public void The_super_rate_change_assistant_saves_the_new_rates_of_checked_categories_only_when_confirmed()
        {
            using (var file = new OpenCompanyFile())
            {
                var service = file.Context().CreateService<ISuperannuationExpensePayrollCategoryService>();
                foreach (var name in new[] { "Superannuation Guarantee", "Directors Super" })
                {
                    var category = service.GetNewItem();
                    category.Name = name;
                    category.ContributionBasis = SuperannuationContributionBasis.SuperGuarantee;
                    category.CalculationBasisPercentage = 11m;
                    service.InsertItem(category);
                }
                var alert = new RecordingAlert();
                // The assistant's constructor taking the alert is not public, so it is reached
                // through Activator.CreateInstance with NonPublic and Instance binding flags.
                // Every prompt it shows therefore lands in this RecordingAlert.
                var assistant = (SuperRateChangeAssistantController)Activator.CreateInstance(typeof(SuperRateChangeAssistantController), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { alert }, null);
                assistant.InitializeController(file.Context(), EntityInfo.Empty);
                var rows = assistant.DataList.ToList();
                // Rows come back ordered by name, so rows[0] below is "Directors Super".
                Assert.Equal(new[] { "Directors Super", "Superannuation Guarantee" }, rows.Select(r => r.Description));

                // Three saves in a row. A new rate on an unchecked row saves nothing. Checking the
                // row and answering Cancel still saves nothing. Only the OK answer makes
                // SaveChanges return true.
                rows[0].NewRate = 12m;
                Assert.False(assistant.SaveChanges());
                rows[0].Checked = true;
                alert.Answer = DialogResult.Cancel;
                Assert.False(assistant.SaveChanges());
                alert.Answer = DialogResult.OK;
                Assert.True(assistant.SaveChanges());

                file.Reopen();
                // Rates are keyed by name. Directors Super moves to 12 and the unchecked
                // Superannuation Guarantee stays at 11.
                var rates = file.Context().CreateService<ISuperannuationExpensePayrollCategoryService>().GetSuperannuationGuaranteeCategories().ToDictionary(c => c.Name, c => c.CalculationBasisPercentage);
                Assert.Equal(12m, rates["Directors Super"]);
                Assert.Equal(11m, rates["Superannuation Guarantee"]);
                // The three SaveChanges calls together raised three alerts. Only the count is
                // checked, not which call raised which alert.
                Assert.Equal(3, alert.Messages.Count);
            }
        }

        /// <summary>
        /// Saves a percentage-based deduction with an exemption and a linked employee, checks each
        /// after reopening, and then shows that an unfinished percentage deduction is refused.
        /// </summary>
        [Fact]
        public void A_deduction_entered_on_its_screen_keeps_its_basis_and_exemptions_and_links_the_chosen_employees()
        {
            using (var file = new OpenCompanyFile())
            {
                var wagesId = AddCategory(file, "Base Salary", PayrollCategoryType.Wages);
                AddCategory(file, "Overtime", PayrollCategoryType.Wages);
                var detail = Controller<DeductionPayrollCategoryDetailController>(file, new EntityInfo(null, null, EditMode.New));
                // A new deduction offers every wages category as a possible basis. The names are
                // sorted before comparing because the offer order is not part of the check.
                Assert.Equal(new[] { "Base Salary", "Overtime" }, detail.DataRecord.CalculationBasisCategories.Select(c => c.Name).OrderBy(n => n));
                detail.DataRecord.Name = "Union Fees";
                detail.DataRecord.IsCalculationBasisPercentage = true;
                detail.DataRecord.CalculationBasisPercentage = 2m;
                detail.DataRecord.CalculationBasisPayrollCategoryId = wagesId;
                // The exemption list is changed on a clone and then assigned back whole. The
                // record therefore receives it through the ExemptList setter rather than through
                // edits to the object it already holds.
                var exemptions = detail.DataRecord.ExemptList.Clone();
                exemptions.ExemptList.Single(e => e.Description == "Overtime").Selected = true;
                detail.DataRecord.ExemptList = exemptions;
                // Employee id 7 is linked without any card being created. The link is checked
                // through the employee payroll details lookup after reopening.
                detail.DataRecord.AddLinkedEmployees = new[] { 7 };
                detail.SaveChanges(new[] { detail.DataRecord });

                file.Reopen();

                // Single() also shows that the screen saved exactly one deduction.
                var id = file.Context().CreateService<IIntDeductionPayrollCategoryService>().GetAllItems().Single().Id;
                var reopened = Controller<DeductionPayrollCategoryDetailController>(file, new EntityInfo(null, id, EditMode.Edit));
                Assert.Equal("Union Fees", reopened.DataRecord.Name);
                Assert.Equal(2m, reopened.DataRecord.CalculationBasisPercentage);
                Assert.Equal(new[] { "Overtime" }, reopened.DataRecord.ExemptList.ExemptList.Where(e => e.Selected).Select(e => e.Description));
                file.Context().TryGetLookupData(out IEnumerable<IEmployeePayrollDetailsLookup> employees);
                // There must be one employee payroll details entry. It is cast to
                // EmployeePayrollDetails to reach PayrollCategoryIds, which must hold only the new
                // deduction.
                var linked = (EmployeePayrollDetails)employees.Single();
                Assert.Equal(7, linked.EmployeeId);
                Assert.Equal(new[] { id }, linked.PayrollCategoryIds);

                var service = file.Context().CreateService<IIntDeductionPayrollCategoryService>();
                // Choosing a percentage basis but giving no percentage or basis category leaves
                // the deduction incomplete, so the insert must throw.
                var unfinished = service.GetNewItem();
                unfinished.Name = "Child Support";
                unfinished.IsCalculationBasisPercentage = true;
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(unfinished));
            }
        }

        /// <summary>
        /// An employer expense is created with an amount per week and one linked employee.
        /// Exemptions and a limit are added on a later edit.
        /// </summary>
        [Fact]
        public void An_employer_expense_is_saved_with_its_employees_and_on_editing_takes_exemptions()
        {
            using (var file = new OpenCompanyFile())
            {
                AddCategory(file, "Base Salary", PayrollCategoryType.Wages);
                var detail = Controller<ExpensePayrollCategoryDetailController>(file, new EntityInfo(null, null, EditMode.New));
                detail.DataRecord.Name = "Workers Compensation";
                detail.DataRecord.CalculationBasisAmount = 12.5m;
                detail.DataRecord.ExpenseCalculationBasisPeriod = ExpenseCalculationBasisPeriod.Week;
                detail.DataRecord.AddLinkedEmployees = new[] { 3 };
                detail.SaveChanges(new[] { detail.DataRecord });
                // The id is read before reopening, so the edit below can open the same record.
                var id = file.Context().CreateService<IIntExpensePayrollCategoryService>().GetAllItems().Single().Id;

                file.Reopen();

                var edit = Controller<ExpensePayrollCategoryDetailController>(file, new EntityInfo(null, id, EditMode.Edit));
                Assert.Equal(new[] { 3 }, edit.DataRecord.SelectedEmployeeIds);
                Assert.Equal(12.5m, edit.DataRecord.CalculationBasisAmount);
                // Unlike the deduction screen, the exemption is ticked in place on ExemptListIds
                // without cloning. After save and reopen exactly one exempt category id remains.
                edit.DataRecord.ExemptListIds.Single(e => e.Description == "Base Salary").Selected = true;
                edit.DataRecord.LimitAmount = 100m;
                edit.SaveChanges(new[] { edit.DataRecord });

                file.Reopen();

                var stored = file.Context().CreateService<IIntExpensePayrollCategoryService>().GetItemById(id);
                Assert.Equal(100m, stored.LimitAmount);
                Assert.Single(stored.ExemptPayrollCategoryIds);
                var service = file.Context().CreateService<IIntExpensePayrollCategoryService>();
                var tooLong = service.GetNewItem();
                // A 32-character name is refused, so the name length limit is below 32.
                tooLong.Name = new string('x', 32);
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(tooLong));
            }
        }

        /// <summary>
        /// A leave entitlement accrues 2.923 per payday, is taken as the hourly "Annual Leave Pay"
        /// wages and is linked to employee 5.
        /// </summary>
        [Fact]
        public void A_leave_category_is_saved_with_the_wages_it_is_taken_as_and_checks_them_on_editing()
        {
            using (var file = new OpenCompanyFile())
            {
                var leavePayId = AddCategory(file, "Annual Leave Pay", PayrollCategoryType.Wages, WagePayrollCategoryType.Hourly);
                var detail = Controller<EntitlementDetailController>(file, new EntityInfo(null, null, EditMode.New));
                detail.DataRecord.Name = "Annual Leave";
                detail.DataRecord.CalculationBasisAmount = 2.923m;
                detail.DataRecord.CalculationBasisPeriod = PayrollLimitBasisPeriod.Payday;
                detail.DataRecord.LinkedWagesCategoryIds = new List<int> { leavePayId };
                detail.DataRecord.AddLinkedEmployees = new[] { 5 };
                detail.SaveChanges(new[] { detail.DataRecord });
                var id = file.Context().CreateService<IIntEntitlementPayrollCategoryService>().GetAllItems().Single().Id;

                file.Reopen();

                var edit = Controller<EntitlementDetailController>(file, new EntityInfo(null, id, EditMode.Edit));
                Assert.Equal(2.923m, edit.DataRecord.CalculationBasisAmount);
                Assert.Equal(new[] { 5 }, edit.DataRecord.SelectedEmployeeIds);
                // On editing, the exemption list holds exactly the linked wages category, so the
                // wages a leave is taken as are listed as its exemptions.
                Assert.Equal(new[] { "Annual Leave Pay" }, edit.DataRecord.ExemptList.Select(e => e.Description));
                Assert.Equal(EntitlementDetailValidationCode.ValidationOk, edit.ValidateLinkedWagesAndExemptPayrollCategories());
                // The validation reads the record as it stands when called. Emptying the linked
                // wages list without saving is enough to get LinkedWagesCategoryIdsIsEmpty back.
                edit.DataRecord.LinkedWagesCategoryIds = new List<int>();
                Assert.Equal(EntitlementDetailValidationCode.LinkedWagesCategoryIdsIsEmpty, edit.ValidateLinkedWagesAndExemptPayrollCategories());

                var service = file.Context().CreateService<IIntEntitlementPayrollCategoryService>();
                var unfinished = service.GetNewItem();
                unfinished.Name = "Personal Leave";
                // Only a name and an hourly basis type are set on the new item, and that leaves it
                // short of what InsertItem accepts.
                unfinished.CalculationBasisPayrollCategory.PayrollCategoryTypeEnum = EntitlementCalculationBasisPayrollCategoryType.Hourly;
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(unfinished));
            }
        }

        /// <summary>
        /// Creates the category through one controller and edits it through another, with a linked
        /// employee.
        /// </summary>
        [Fact]
        public void An_employer_superannuation_category_is_saved_with_its_employees_and_offers_the_reporting_categories_of_its_basis()
        {
            using (var file = new OpenCompanyFile())
            {
                var detail = Controller<SuperannuationExpensePayrollCategoryController>(file, new EntityInfo(null, null, EditMode.New));
                detail.DataRecord.Description = "Superannuation Guarantee";
                detail.DataRecord.SuperContributionBasis = SuperannuationContributionBasis.SuperGuarantee;
                detail.DataRecord.CalculationBasis = SuperannuationCalculationBasis.PercentageOfPayrollCategory;
                detail.DataRecord.CalculationBasisPercentage = 11.5m;
                detail.DataRecord.AddLinkedEmployees = new[] { 4 };
                // Both linked-employee lists are given, with nothing to remove.
                detail.DataRecord.RemoveLinkedEmployees = new int[0];
                detail.SaveChanges(new[] { detail.DataRecord });

                file.Reopen();

                var list = Controller<SuperannuationPayrollCategoryController>(file);
                list.ViewController.UseWorker = false;
                var row = list.ViewController.DataView.Cast<UISuperannuationPayrollCategorySummary>().Single();
                Assert.Equal("Superannuation Guarantee", row.Description);
                // The edit screen gets the presentation type and the contribution basis through
                // EntityInfo, beside the row id read from the list.
                var edit = Controller<SuperannuationPayrollCategoryDetailController>(file, new EntityInfo(typeof(UISuperannuationExpensePayrollCategory), row.Id, EditMode.Edit, SuperannuationContributionBasis.SuperGuarantee));
                Assert.True(edit.DataRecord.IsSuperannuationExpensePayrollCategory);
                Assert.Equal(11.5m, edit.DataRecord.CalculationBasisPercentage);
                // For a superannuation-guarantee basis the screen offers exactly one reporting
                // category, SuperannuationGuarantee.
                Assert.Equal(STPCategory.SuperannuationGuarantee, edit.GetStpCategoryList().Single().Key);
                Assert.Single(file.Context().CreateService<ISuperannuationExpensePayrollCategoryService>().GetSuperannuationGuaranteeCategories());
                // The return value of TryGetLookupData is not checked. Single() on the result does
                // that check, and the entry must belong to employee 4.
                file.Context().TryGetLookupData(out IEnumerable<IEmployeePayrollDetailsLookup> employees);
                Assert.Equal(4, employees.Single().EmployeeId);
            }
        }

        /// <summary>
        /// Saves an hourly category linked to employee 2 and finds it through the lookup for that
        /// card. It then shows that the service refuses to make it a salary category.
        /// </summary>
        [Fact]
        public void An_hourly_wages_category_linked_to_an_employee_is_offered_for_that_employee_and_cannot_become_a_salary()
        {
            using (var file = new OpenCompanyFile())
            {
                var detail = Controller<HourlyWagesPayrollCategoryController>(file, new EntityInfo(null, null, EditMode.New));
                detail.DataRecord.Name = "Overtime (1.5x)";
                detail.DataRecord.WageType = WagePayrollCategoryType.Hourly;
                detail.DataRecord.HourlyRateMultiplier = 1.5m;
                detail.DataRecord.AddLinkedEmployees = new[] { 2 };
                detail.DataRecord.RemoveLinkedEmployees = new int[0];
                detail.SaveChanges(new[] { detail.DataRecord });

                file.Reopen();

                var lookup = Controller<PayrollCategoriesLookupController>(file);
                lookup.PayrollCategoryLookupListType = PayrollCategoryLookupSearchType.HourlyWageAlways;
                lookup.CardId = 2;
                // With HourlyWageAlways and CardId 2 the lookup offers only this category, which
                // is linked to that employee.
                var offered = lookup.DataList.Single();
                Assert.Equal("Overtime (1.5x)", offered.Description);

                var service = file.Context().CreateService<IIntWagesPayrollCategoryService>();
                // The category is reloaded through the service by the business object id behind
                // the lookup row, so the multiplier is read from storage.
                var changed = service.GetItemById(offered.BusinessObject.Id);
                Assert.Equal(1.5m, changed.HourlyRateMultiplier);
                changed.WageType = WagePayrollCategoryType.Salary;
                // PreUpdateValidation is called on its own, with no UpdateItem. The switch to
                // Salary is shown as an error result and nothing is written.
                Assert.Contains(service.PreUpdateValidation(changed), r => r.Severity == Severity.Error);
                // Uses the first controller, which is still usable after reopening because this
                // call only works on its arguments. Passing 2024 and 3 yields the key -1 followed
                // by the three years before 2024, newest first.
                Assert.Equal(new[] { -1, 2023, 2022, 2021 }, detail.GetBackFillYearList(2024, 3).Select(y => y.Key));
            }
        }

        /// <summary>
        /// Two employee cards and one customer card are created. The screen must offer only the
        /// employees, by name, with the preselected one checked.
        /// </summary>
        [Fact]
        public void The_linked_employees_screen_offers_every_employee_by_name_with_the_linked_ones_chosen()
        {
            using (var file = new OpenCompanyFile())
            {
                var cards = file.Context().CreateService<VALNEVIK.Huxley.API.Services.Entities.ICardService>();
                var ids = new List<int>();
                foreach (var name in new[] { "Young", "Adams" })
                {
                    var card = cards.GetNewItem();
                    card.Type = VALNEVIK.Huxley.API.Entities.CardType.Employee;
                    card.Name = name;
                    ids.Add(cards.InsertItem(card).Id);
                }
                var customer = cards.GetNewItem();
                customer.Type = VALNEVIK.Huxley.API.Entities.CardType.Customer;
                customer.Name = "Buyer";
                cards.InsertItem(customer);

                var screen = Controller<LinkedEmployeesController>(file);
                // Assigning DataRecord with Young's id preselected builds the LinkedEmployees
                // list.
                screen.DataRecord = new UILinkedEmployeeList { SelectedEmployeeIds = new List<int> { ids[0] }.AsReadOnly() };
                // Adams comes before Young even though Young was inserted first, and the customer
                // "Buyer" is absent.
                Assert.Equal(new[] { "Adams", "Young" }, screen.DataRecord.LinkedEmployees.Select(e => e.EmployeeName));
                Assert.True(screen.DataRecord.LinkedEmployees.Single(e => e.EmployeeName == "Young").Selected);
                screen.DataRecord.LinkedEmployees.Single(e => e.EmployeeName == "Adams").Selected = true;
                // UpdateSelectedEmployees writes the ticked rows back into SelectedEmployeeIds.
                // Both sides are sorted so only membership is compared.
                screen.UpdateSelectedEmployees();
                Assert.Equal(ids.OrderBy(id => id), screen.DataRecord.SelectedEmployeeIds.OrderBy(id => id));
            }
        }

        [Fact]
        public void Tax_tables_load_from_a_chosen_file_into_the_tax_table_choices_and_a_reload_asks_first()
        {
            using (var file = new OpenCompanyFile())
            {
                var path = System.IO.Path.Combine(file.Folder, "taxtables.txt");
                // The file has a header with a minimum product version and a revision date, then
                // named [Scale] sections whose rows hold three comma-separated numbers.
                System.IO.File.WriteAllText(path, "[Header]\nMinProductVersion=0.0\nRevisionDate=2024-07-01\n[Scale] Tax Free Threshold\n361, 0, 0\n500, 0.16, 57.8462\n[Scale] No Tax Free Threshold\n150, 0.16, 0.16\n");
                var view = new TaxTablesView();
                var load = Controller<LoadTaxTablesController>(file);
                // The lambda plays the part of the file chooser and hands the controller this
                // path. The view records the revision date that the success message was given.
                load.LoadTaxTables(view, () => path);
                Assert.Equal(new DateTime(2024, 7, 1), view.Loaded);

                file.Reopen();

                var lookup = Controller<TaxTableLookupController>(file);
                // After reopening, the lookup lists one table per [Scale] section, by name in
                // alphabetical order.
                Assert.Equal(new[] { "No Tax Free Threshold", "Tax Free Threshold" }, lookup.DataList.Select(t => t.Description));
                var taxes = Controller<TaxesPayrollCategoryDetailController>(file, new EntityInfo(null, null, EditMode.New));
                // GetTaxTableList pairs each table object with its name. On the last row of the
                // "Tax Free Threshold" scale the third number becomes CoefficientB.
                var table = taxes.GetTaxTableList().Single(t => t.Value == "Tax Free Threshold").Key;
                Assert.Equal(57.8462m, table.Lines.Last().CoefficientB);

                // Rewrites the file with a later revision date and a changed coefficient. The view
                // is set to decline, and the load goes through a new controller.
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace("2024-07-01", "2025-07-01").Replace("57.8462", "60"));
                view.Overwrite = false;
                load = Controller<LoadTaxTablesController>(file);
                load.LoadTaxTables(view, () => path);
                // The view was asked with the revision date already loaded. Because it declined,
                // the stored date stays the earlier one.
                Assert.Equal(new DateTime(2024, 7, 1), view.AskedOver);
                Assert.Equal(new DateTime(2024, 7, 1), load.GetLoadedTaxTableRevisionDate());

                // Raising MinProductVersion makes the load stop at the version message. The view's
                // VersionRefused flag is set.
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace("MinProductVersion=0.0", "MinProductVersion=999.0"));
                load.LoadTaxTables(view, () => path);
                Assert.True(view.VersionRefused);
                System.IO.File.WriteAllText(path, "[Scale] Broken\n1, 2\n");
                // A file with no header and a two-number row throws InvalidDataException straight
                // out of the controller. The next test shows the screen turning the same file into
                // a message.
                Assert.Throws<System.IO.InvalidDataException>(() => load.LoadTaxTables(view, () => path));
            }
        }

        /// <summary>
        /// Runs the same loads through the real form opened by the presenter. Every outcome reaches
        /// the user as an alert.
        /// </summary>
        [Fact]
        public void The_load_tax_tables_screen_loads_the_chosen_file_asks_before_replacing_and_tells_a_bad_file()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new RecordingAlert { Answer = DialogResult.Yes };
                // The presenter's alert is replaced before the form opens, so every message the
                // screen shows is recorded here.
                file.Presenter.MessageBoxAlert = alert;
                var path = System.IO.Path.Combine(file.Folder, "taxtables.txt");
                System.IO.File.WriteAllText(path, "[Header]\nRevisionDate=2024-07-01\n[Scale] Tax Free Threshold\n361, 0, 0\n");
                file.Presenter.ShowUIView(UIViewType.LoadTaxTable, EntityInfo.Empty);
                // ShowUIView opens the form, and GetOpenFormOfType hands back that instance so its
                // file path can be set directly.
                var screen = (VALNEVIK.Huxley.App.Views.LoadTaxTablesView)file.Presenter.GetOpenFormOfType(UIViewType.LoadTaxTable);
                screen.FilePath = path;
                screen.LoadTaxTables();
                // The only message is the loaded notice, formatted with the header's revision
                // date. This header has no MinProductVersion and still loads.
                Assert.Equal(string.Format(VALNEVIK.Huxley.UI.Resources.Languages.LoadTaxTables_LoadedMsg, new DateTime(2024, 7, 1)), alert.Messages.Single());

                System.IO.File.WriteAllText(path, "[Header]\nRevisionDate=2025-07-01\n[Scale] Tax Free Threshold\n361, 0, 0\n");
                alert.Answer = DialogResult.No;
                // Answering No to the replace question leaves a second message, the question
                // itself, and the stored revision date is unchanged.
                screen.LoadTaxTables();
                Assert.Equal(2, alert.Messages.Count);
                Assert.Equal(new DateTime(2024, 7, 1), screen.Controller.GetLoadedTaxTableRevisionDate());

                System.IO.File.WriteAllText(path, "[Scale] Broken\n1, 2\n");
                screen.LoadTaxTables();
                // The broken file produces a third message instead of an exception.
                Assert.Equal(3, alert.Messages.Count);
            }
        }

        /// <summary>
        /// Checks that a user preference change survives reopening the file.
        /// </summary>
        [Fact]
        public void Turning_off_the_old_tax_tables_prompt_is_kept_in_the_user_preferences()
        {
            using (var file = new OpenCompanyFile())
            {
                Assert.True(file.Context().UserPreferences.PromptForOldTaxTables);
                // The alert controller is brought up only to turn the prompt off. The change must
                // be saved to the user preferences rather than held by the controller.
                Controller<VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive.NotEntitledToTaxTablesAlertController>(file).SetPromptForOldTaxTablesClose(false);

                file.Reopen();

                Assert.False(file.Context().UserPreferences.PromptForOldTaxTables);
            }
        }

        /// <summary>
        /// The saved pay run reaches its screen through EntityInfo.
        /// </summary>
        [Fact]
        public void The_saved_pay_run_screen_shows_the_saved_run_its_caller_passes()
        {
            using (var file = new OpenCompanyFile())
            {
                var saved = new VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive.LoadSavedPayRunParams(new DateTime(2025, 7, 14), new DateTime(2025, 7, 1), new DateTime(2025, 7, 14), true);
                var screen = Controller<VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive.LoadSavedPayRunController>(file, new EntityInfo(null, null, EditMode.AddSilent, saved));
                // Assert.Same shows the controller keeps the very object passed in. Any other
                // value there, such as a string, leaves PayRunParams null.
                Assert.Same(saved, screen.PayRunParams);
                Assert.Null(Controller<VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive.LoadSavedPayRunController>(file, new EntityInfo(null, null, EditMode.AddSilent, "other")).PayRunParams);
            }
        }

        [Fact]
        public void Leave_paid_in_advance_is_set_on_the_pay_run_parameters_only_for_at_least_one_period()
        {
            using (var file = new OpenCompanyFile())
            {
                // The parameters and their filter and leave-in-advance parts are created
                // separately and joined by hand before the screen sees them.
                var parameters = VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<VALNEVIK.Huxley.API.DTO.IPayRunParameters>.NewInstance();
                parameters.Filter = VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<VALNEVIK.Huxley.API.DTO.IPayRunFilter>.NewInstance();
                parameters.Filter.PaymentFrequency = EmployeePaymentFrequency.Fortnightly;
                parameters.LeaveInAdvance = VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<VALNEVIK.Huxley.API.DTO.IPayRunLeaveInAdvance>.NewInstance();
                // The screen edits this parameters object, which is passed in EntityInfo. Saves
                // are then checked on the same object.
                var screen = Controller<VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive.ProcessPayrollLeaveInAdvanceController>(file, new EntityInfo(typeof(VALNEVIK.Huxley.API.DTO.IPayRunParameters), null, EditMode.Edit, parameters));
                Assert.Equal(EmployeePaymentFrequency.Fortnightly, screen.DataRecord.PaymentFrequency);
                screen.DataRecord.StandardPayPeriod = 1;
                // A standard pay period alone, with no leave-in-advance period, fails validation.
                // Nothing is copied, so the parameters still hold 0.
                Assert.Throws<VALNEVIK.Huxley.UI.Framework.Exception.HuxleyUIValidationException>(() => screen.SaveChanges(new[] { screen.DataRecord }));
                Assert.Equal(0, parameters.LeaveInAdvance.StandardPayPeriod);

                screen.DataRecord.LeaveInAdvancePeriod = 2;
                // Once a leave-in-advance period of 2 is given, the save copies both values into
                // the shared parameters object.
                screen.SaveChanges(new[] { screen.DataRecord });
                Assert.Equal(2, parameters.LeaveInAdvance.LeaveInAdvancePeriod);
                Assert.Equal(1, parameters.LeaveInAdvance.StandardPayPeriod);
            }
        }

        /// <summary>
        /// Records each call the tax-table loader makes on its view. Overwrite starts true, so a
        /// first load proceeds without any setup.
        /// </summary>
        private sealed class TaxTablesView : ILoadTaxTablesView
        {
            public bool Overwrite { get; set; } = true;
            public DateTime? AskedOver { get; private set; }
            public DateTime? Loaded { get; private set; }
            public bool VersionRefused { get; private set; }

            /// <summary>
            /// Keeps the revision date already loaded and answers with Overwrite. Tests can
            /// therefore decline a reload and check which date was compared.
            /// </summary>
            public bool ShouldOverWriteExistingTaxTable(DateTime existingRevisiondate, DateTime newReivsiondate)
            {
                AskedOver = existingRevisiondate;
                return Overwrite;
            }

            public void DisplayVersionRequirementNotMetMessage() => VersionRefused = true;

            public void DisplayTaxTableFileLoadedSuccessfullyMessage(DateTime? newRevisionDate) => Loaded = newRevisionDate;
        }

        /// <summary>
        /// One pay run is set as active in the current payroll year. The wizard must warn about it,
        /// delete it and move to the next year.
        /// </summary>
        [Fact]
        public void Closing_a_payroll_year_warns_of_the_pay_run_in_progress_deletes_it_and_begins_the_next_year()
        {
            using (var file = new OpenCompanyFile())
            {
                var context = file.Context();
                var payRuns = context.CreateService<VALNEVIK.Huxley.Services.PayrollAU.IPayRunService>();
                var payRun = payRuns.GetNewItem();
                payRun.PaymentDate = new DateTime(2024, 6, 28);
                var payRunId = payRuns.InsertItem(payRun).Id;
                var settingsService = context.CreateService<IPayrollSettingsService>();
                var settings = settingsService.GetPayrollSettings();
                settings.CurrentYear = 2024;
                settings.ActivePayRunId = payRunId;
                settingsService.UpdateItem(settings);

                var alert = new RecordingAlert();
                // This controller is built with its public constructor and the alert. The alert
                // answers OK by default.
                var close = new VALNEVIK.Huxley.UI.Controllers.ClosePayrollYear.CloseAPayrollYearController(alert);
                close.InitializeController(UIContextFactory.ForController(file.Context(), close.GetType()), EntityInfo.Empty);
                // The wizard proposes one year past the current year, here 2024 + 1 = 2025.
                Assert.Equal(2025, close.WizardData.NewYear);
                Assert.True(close.HasActivePayRun);
                // The warning raises exactly one alert because there is an active pay run.
                close.ShowWarningMessageIfHasActivePayRun();
                Assert.Single(alert.Messages);
                close.WizardData.NewYear = 2025;
                close.SaveChanges(new[] { close.WizardData });

                file.Reopen();

                var reopened = file.Context();
                Assert.Equal(2025, reopened.CreateService<IPayrollSettingsService>().GetPayrollSettings().CurrentYear);
                Assert.Null(reopened.CreateService<IPayrollSettingsService>().GetPayrollSettings().ActivePayRunId);
                // After reopening, the year has moved on, the active pay run id is cleared and the
                // pay run itself is gone.
                Assert.Null(reopened.CreateService<VALNEVIK.Huxley.Services.PayrollAU.IPayRunService>().GetItemById(payRunId));
            }
        }

        /// <summary>
        /// STP must stay off until the readiness check passes, then report as on after reopening.
        /// Sending pay events still fails.
        /// </summary>
        [Fact]
        public void Single_touch_payroll_sign_up_waits_for_ready_payroll_details_and_reports_are_not_lodged()
        {
            using (var file = new OpenCompanyFile())
            {
                var cards = file.Context().CreateService<VALNEVIK.Huxley.API.Services.Entities.ICardService>();
                var card = cards.GetNewItem();
                card.Type = VALNEVIK.Huxley.API.Entities.CardType.Employee;
                card.Name = "Young";
                cards.InsertItem(card);
                var alert = new RecordingAlert { Answer = DialogResult.Cancel };
                // The landing constructor is not public and takes the alert plus a second argument
                // passed as null. Answer is Cancel so any prompt is declined.
                var landing = (SingleTouchPayrollLandingController)Activator.CreateInstance(typeof(SingleTouchPayrollLandingController), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { alert, null }, null);
                landing.InitializeController(UIContextFactory.ForController(file.Context(), landing.GetType()), EntityInfo.Empty);

                Assert.False(landing.IsStpEnabled);
                Assert.False(landing.CanLaunchPayrollReportingPortal());
                Assert.Single(alert.Messages);
                var check = (SingleTouchPayrollReadinessCheckController)Activator.CreateInstance(typeof(SingleTouchPayrollReadinessCheckController), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { alert }, null);
                check.InitializeController(UIContextFactory.ForController(file.Context(), check.GetType()), EntityInfo.Empty);
                // The check returns false, so the form stays open. Its summaries hold one entry
                // for the employee "Young" and one of Kind "TaxTables".
                Assert.False(check.PerformReadinessCheckAndReturnIfFormShouldClose(false));
                Assert.Contains(check.ReadinessOutputSummaries, r => r is VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive.UIStpEmployeeReadinessSummary e && e.Name == "Young");
                Assert.Contains(check.ReadinessOutputSummaries, r => r.Kind == "TaxTables");

                // Recording a successful sign-up is enough for a landing controller built after
                // reopening to report STP as enabled.
                landing.ProcessStpOnboardingResult(true);
                file.Reopen();
                var reopened = (SingleTouchPayrollLandingController)Activator.CreateInstance(typeof(SingleTouchPayrollLandingController), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { alert, null }, null);
                reopened.InitializeController(UIContextFactory.ForController(file.Context(), reopened.GetType()), EntityInfo.Empty);
                Assert.True(reopened.IsStpEnabled);
                // Sending all pay events with this token throws
                // HuxleySingleTouchPayrollServiceException, so nothing is lodged.
                Assert.Throws<HuxleySingleTouchPayrollServiceException>(() => reopened.Context.SendAllPayEvents("token"));
            }
        }

        /// <summary>
        /// Both static launch utilities are first given the presenter and context. Their later
        /// checks take no context of their own.
        /// </summary>
        [Fact]
        public void Payroll_and_timesheets_open_only_once_tax_tables_the_payroll_year_and_employees_are_set_up()
        {
            using (var file = new OpenCompanyFile())
            {
                var context = file.Context();
                PayrollLaunchUtility.InitializePayrollLaunchUtility(file.Presenter, context);
                VALNEVIK.Huxley.UI.Controllers.Timesheet.TimesheetLoadUtility.InitializeTimesheetLoadUtility(file.Presenter, context);
                var alert = new RecordingAlert();
                // A new file reports both missing pieces as one combined flags value.
                Assert.Equal(PayrollSetupStatus.NoTaxTable | PayrollSetupStatus.NoPayRun, context.GetPayrollSetupStatus());
                // The incomplete status is refused with one alert to the user.
                Assert.False(PayrollLaunchUtility.IsPayrollSetupComplete(context.GetPayrollSetupStatus(), alert));
                Assert.Single(alert.Messages);

                var path = System.IO.Path.Combine(file.Folder, "taxtables.txt");
                System.IO.File.WriteAllText(path, "[Header]\nRevisionDate=2024-07-01\n[Scale] Tax Free Threshold\n361, 0, 0\n");
                // A fresh TaxTablesView has Overwrite true, so the table loads without asking.
                Controller<LoadTaxTablesController>(file).LoadTaxTables(new TaxTablesView(), () => path);
                var settingsService = context.CreateService<IPayrollSettingsService>();
                var settings = settingsService.GetPayrollSettings();
                settings.CurrentYear = 2025;
                settingsService.UpdateItem(settings);
                // Loading a table and setting a current year clears both flags, so the status
                // becomes Complete.
                Assert.Equal(PayrollSetupStatus.Complete, context.GetPayrollSetupStatus());

                // UseTimesheets is set through the IIntCompanyPreferences cast and then written
                // back with SetPreferences. Only after an employee card also exists does the
                // timesheet check pass.
                var preferences = context.CreateService<ICompanyPreferencesService>();
                var companyPreferences = preferences.GetPreferences();
                ((VALNEVIK.Huxley.API.Entities.IIntCompanyPreferences)companyPreferences).UseTimesheets = true;
                preferences.SetPreferences(companyPreferences);
                var cards = context.CreateService<VALNEVIK.Huxley.API.Services.Entities.ICardService>();
                var card = cards.GetNewItem();
                card.Type = VALNEVIK.Huxley.API.Entities.CardType.Employee;
                card.Name = "Young";
                cards.InsertItem(card);
                Assert.True(VALNEVIK.Huxley.UI.Controllers.Timesheet.TimesheetLoadUtility.IsTimesheetSetupComplete());
            }
        }

        /// <summary>
        /// Builds an employee's standard pay on the card, edits the pay history, and checks both
        /// after reopening.
        /// </summary>
        [Fact]
        public void An_employees_payroll_details_keep_the_standard_pay_and_pay_history_entered_on_the_card()
        {
            using (var file = new OpenCompanyFile())
            {
                var context = file.Context();
                var cards = context.CreateService<VALNEVIK.Huxley.API.Services.Entities.ICardService>();
                var card = cards.GetNewItem();
                card.Type = VALNEVIK.Huxley.API.Entities.CardType.Employee;
                card.Name = "Young";
                var employeeId = cards.InsertItem(card).Id;
                var baseHourlyId = AddCategory(file, "Base Hourly", PayrollCategoryType.Wages, WagePayrollCategoryType.Hourly);
                var taxId = AddCategory(file, "PAYG Withholding", PayrollCategoryType.Tax);

                var details = Controller<VALNEVIK.Huxley.UI.Controllers.Cards.EmployeePayroll.EmployeePayrollDetailsController>(file, new EntityInfo(null, null, EditMode.New));
                details.DataRecord.EmployeeId = employeeId;
                details.DataRecord.PayBasis = EmployeePayBasis.Hourly;
                details.DataRecord.HourlyRate = 30m;
                details.WagesViewController.UseWorker = false;
                details.TaxesViewController.UseWorker = false;
                // The hourly wages line is built from the single wages summary in the card's wages
                // view. The tax line below comes from the taxes view in the same way.
                var hourly = details.GetNewHourlyWagesPayrollDetailLine(details.WagesViewController.DataView.Cast<UIWagesPayrollCategorySummary>().Single());
                hourly.Hours = 38m;
                hourly.Rate = 30m;
                details.DataRecord.StandardPayList.Add(hourly);
                details.DataRecord.StandardPayList.Add(details.GetNewTaxesPayrollDetailLine(details.TaxesViewController.DataView.Cast<UITaxesPayrollCategorySummary>().Single()));
                details.SaveChanges(new[] { details.DataRecord });
                // By the time SaveChanges returns, the line amount is hours times rate: 38 × 30 =
                // 1140.
                Assert.Equal(1140m, hourly.Amount);

                file.Reopen();

                // The save filled in details.DataRecord.Id, which is used to reopen the same
                // record.
                var card2 = Controller<VALNEVIK.Huxley.UI.Controllers.Cards.EmployeePayroll.EmployeePayrollDetailsController>(file, new EntityInfo(null, details.DataRecord.Id, EditMode.Edit));
                Assert.Equal(EmployeePayBasis.Hourly, card2.DataRecord.PayBasis);
                // The standard pay lines come back in the order they were added, wages first and
                // then tax.
                Assert.Equal(new[] { baseHourlyId, taxId }, card2.DataRecord.StandardPayList.Select(l => ((IEmployeePayrollDetailsLineBase)l.BusinessObject).PayrollCategoryId));
                card2.ResetRegistersAndStandardPayList();
                // The reset gives one register per category on the standard pay list, so two here.
                Assert.Equal(2, card2.DataRecord.EmployeePayrollCategoryRegistersUIList.Count);
                // The first register is the hourly wages one. Its first month is set to 2280,
                // twice the 1140 line, and the hourly rate is changed in the same save.
                card2.DataRecord.EmployeePayrollCategoryRegistersUIList.First().BusinessObject.MonthAmounts[0] = 2280m;
                card2.DataRecord.HourlyRate = 31m;
                card2.SaveChanges(new[] { card2.DataRecord });

                file.Reopen();

                // The pay history is read through the service after reopening. The hourly wages
                // register keeps 2280 in its first month and the tax register stays all zero.
                var history = file.Context().CreateService<IIntEmployeePayrollDetailsService>().GetCalculatedPayHistory(employeeId, 0).ToList();
                Assert.Equal(2280m, history.Single(r => r.PayrollCategoryId == baseHourlyId).MonthAmounts[0]);
                Assert.DoesNotContain(history.Single(r => r.PayrollCategoryId == taxId).MonthAmounts, a => a != 0);
                var service = file.Context().CreateService<IIntEmployeePayrollDetailsService>();
                var second = service.GetNewItem();
                second.EmployeeId = employeeId;
                // A second payroll details record for the same employee is refused, so each
                // employee has at most one.
                Assert.Throws<HuxleyValidationException>(() => service.InsertItem(second));
            }
        }

        /// <summary>
        /// Every Show overload and ShowErrorMessage go through Record. Only the message text is
        /// kept, and type, title, buttons and links are ignored. Tests therefore check how many
        /// messages appeared and what they said.
        /// </summary>
        private sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();
            public DialogResult Answer { get; set; } = DialogResult.OK;

            public DialogResult Show(MessageBoxAlertType type, string message, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
                string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Record(message);

            public DialogResult ShowErrorMessage(string message) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Record(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Record(message);

            /// <summary>
            /// Every call gets the same Answer until a test changes it. Tests needing different
            /// answers to successive prompts change Answer between calls, as the super rate test
            /// does.
            /// </summary>
            private DialogResult Record(string message)
            {
                Messages.Add(message);
                return Answer;
            }
        }
    }
}
