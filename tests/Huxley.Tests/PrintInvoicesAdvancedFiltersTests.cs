/*
 * Tests the controller that picks form templates for printing invoices, depending on the kind of
 * sale. The controller is opened on a filter, and the test changes the kind of sale on that same
 * filter object. ResetFormTemplateType then returns the form subcategory for that kind and puts
 * the chosen template on the filter. A successful save stores the chosen form name as a user
 * property named after the subcategory, so the choice is still there after the file is reopened.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Putting the class in the "Company file" collection means xUnit runs it one test at a time,
    /// never in parallel with other tests in that collection.
    /// </summary>
    [Collection("Company file")]
    public class PrintInvoicesAdvancedFiltersTests
    {
        private static PrintInvoicesAdvancedFiltersController Open(OpenCompanyFile file, UIPrintInvoicesFilter filter)
        {
            // The filter is passed as the entity info's item in edit mode. The tests expect the
            // controller to hold that very instance, so a kind set on the filter later is seen by
            // the next reset.
            return file.Open<PrintInvoicesAdvancedFiltersController>(UIViewType.PrintInvoicesAdvancedFilters, new EntityInfo(null, null, EditMode.Edit, filter));
        }

        [Fact]
        public void The_form_chosen_for_a_sale_kind_is_kept_as_its_last_used_form()
        {
            using (var file = new OpenCompanyFile())
            {
                var filter = new UIPrintInvoicesFilter { SalesTypesDetailed = SalesTypesDetailed.BackOrder };
                var filters = Open(file, filter);
                Assert.Same(filter, filters.InvoicesFilter);
                // For a back order the test expects the BackOrders subcategory. It also expects
                // the reset to place the form "Plain BackOrders" on the filter.
                Assert.Equal(FormSubCategories.BackOrders, filters.ResetFormTemplateType(false));
                Assert.Equal("Plain BackOrders", filter.SelectedTemplateDefinition.FormTemplateName);
                filters.SaveChanges(new[] { filter });

                file.Reopen();
                filters = Open(file, new UIPrintInvoicesFilter { SalesTypesDetailed = SalesTypesDetailed.BackOrder });
                Assert.Equal("Plain BackOrders", filters.GetStoredLastUsedFormsValueByFilter(SalesTypesDetailed.BackOrder));
                // The stored value is read in two ways: through the controller, and directly as a
                // string user property whose name is the subcategory.
                Assert.Equal("Plain BackOrders", ((IUserPropertyString)file.Context().CreateService<IUserPropertyService>().GetPropertyByName("BackOrders")).Value);
            }
        }

        [Fact]
        public void The_last_used_form_is_picked_if_the_kind_has_it_else_the_first_and_an_unmapped_kind_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                var filter = new UIPrintInvoicesFilter { SalesTypesDetailed = SalesTypesDetailed.TimeBilling };
                var filters = Open(file, filter);
                var kinds = new[]
                {
                    SalesTypesDetailed.NonTimeBilled, SalesTypesDetailed.Quote, SalesTypesDetailed.BackOrder, SalesTypesDetailed.Pick, SalesTypesDetailed.Pack, SalesTypesDetailed.ARInvoice,
                    SalesTypesDetailed.ARDirectInvoice, SalesTypesDetailed.InvoiceTimeBillingTimesheet, SalesTypesDetailed.TimeBilling, SalesTypesDetailed.NonTimeBilling, SalesTypesDetailed.Order
                };
                foreach (var kind in kinds)
                {
                    filter.SalesTypesDetailed = kind;
                    // Each kind is set on the shared filter before the reset. The selected
                    // template must then carry the same subcategory that the reset returned.
                    var subcategory = filters.ResetFormTemplateType(true);
                    Assert.Equal(subcategory, filter.SelectedTemplateDefinition.BusinessObject.TemplateInfo.SubCategory);
                }
                // There are eleven kinds, so eleven distinct results show that no two kinds share
                // a subcategory.
                Assert.Equal(kinds.Length, kinds.Select(k => { filter.SalesTypesDetailed = k; return filters.ResetFormTemplateType(true); }).Distinct().Count());

                filter.SalesTypesDetailed = SalesTypesDetailed.Quote;
                filters.SetStoredLastUsedFormsValueByFilter(SalesTypesDetailed.Quote, "Plain Quotes");
                filters.ResetFormTemplateType(true);
                Assert.Equal("Plain Quotes", filter.SelectedTemplateDefinition.FormTemplateName);
                filters.SetStoredLastUsedFormsValueByFilter(SalesTypesDetailed.Quote, "Plain Orders");
                // After clearing the selection, the stored "Plain Orders" is not taken for a
                // quote. The test expects "Plain Quotes" back, and no label template.
                filter.SelectedTemplateDefinition = null;
                filters.ResetFormTemplateType(false);
                Assert.Equal("Plain Quotes", filter.SelectedTemplateDefinition.FormTemplateName);
                Assert.Null(filter.SelectedLabelTemplateDefinition);

                filter.SalesTypesDetailed = SalesTypesDetailed.CashSale;
                // CashSale has no mapping, so the reset throws a plain Exception with the message
                // "NotAvailable". Saving fails too, and the Quote value set earlier was never
                // written as a "Quotes" property.
                Assert.Equal("NotAvailable", Assert.Throws<Exception>(() => filters.ResetFormTemplateType(true)).Message);
                Assert.Throws<Exception>(() => filters.SaveChanges(new[] { filter }));
                Assert.Null(file.Context().CreateService<IUserPropertyService>().GetPropertyByName("Quotes"));
            }
        }
    }
}
