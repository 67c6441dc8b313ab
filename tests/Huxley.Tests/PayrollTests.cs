using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using Xunit;

namespace Huxley.Tests
{
    public class PayrollTests
    {
        private static T Controller<T>(OpenCompanyFile file, EntityInfo entityInfo = null) where T : VALNEVIK.Huxley.UI.Controllers.Base.BaseController, new()
        {
            var controller = new T();
            controller.InitializeController(file.Context(), entityInfo ?? EntityInfo.Empty);
            return controller;
        }

        private static int AddCategory(OpenCompanyFile file, string name, PayrollCategoryType type, WagePayrollCategoryType wageType = WagePayrollCategoryType.Salary)
        {
            var service = file.Context().CreateService<IIntTaxPayrollCategoryService>();
            var category = (PayrollCategory)service.GetNewItem();
            category.Name = name;
            category.Type = type;
            category.WageType = wageType;
            return service.InsertItem(category).Id;
        }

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
                list.ViewController.UseWorker = false;
                var row = list.ViewController.DataView.Cast<UITaxesPayrollCategorySummary>().Single();
                Assert.Equal("PAYG Withholding", row.Description);
                var reopened = Controller<TaxesPayrollCategoryDetailController>(file, new EntityInfo(null, row.Id, EditMode.Edit));
                Assert.Equal(STPCategory.PaygWithholding, reopened.DataRecord.StpCategory);
            }
        }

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
                Assert.Equal(new[] { "Salary Sacrifice", "Superannuation Guarantee" }, super.ViewController.DataView.Cast<UISuperannuationPayrollCategorySummary>().Select(r => r.Description));
                var deductions = Controller<DeductionPayrollCategoryController>(file);
                deductions.ViewController.UseWorker = false;
                Assert.Single(deductions.ViewController.DataView);

                Assert.Throws<HuxleyValidationException>(() => AddCategory(file, "union fees", PayrollCategoryType.Deduction));
                Assert.Throws<HuxleyValidationException>(() => AddCategory(file, " ", PayrollCategoryType.Tax));
            }
        }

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
                lookup.PayrollCategoryType = PayrollCategorySearchType.HourlyWagesOnly;
                Assert.Equal(new[] { "Base Hourly" }, lookup.DataList.Select(r => r.Description));
                lookup.PayrollCategoryType = PayrollCategorySearchType.Deduction;
                Assert.Equal(new[] { "Union Fees" }, lookup.DataList.Select(r => r.Description));
            }
        }
    }
}
