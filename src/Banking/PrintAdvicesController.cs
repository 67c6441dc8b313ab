/*
 * Picks the default payment advice form template for a payment type.
 */
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;


namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class PrintAdvicesController : BaseController
    {
        public static FormTemplateDefinition GetDefaultFormTemplateDefinition(PaymentTypeFilter transactionType, IUIContext context)
        {
            var formsFactory = RFFactory.GetFormsFactory();
            var subCategory = FormSubCategories.NoSubCategory;
            // Superannuation fund, supplier and tax agency each map to their advice subcategory;
            // any other value keeps NoSubCategory.
            switch (transactionType)
            {
                case PaymentTypeFilter.SuperFundAccount:
                    subCategory = FormSubCategories.PaymentAdviceSuperannuation;
                    break;
                case PaymentTypeFilter.Supplier:
                    subCategory = FormSubCategories.PaymentAdviceSupplier;
                    break;
                case PaymentTypeFilter.TaxAgency:
                    subCategory = FormSubCategories.PaymentAdviceTax;
                    break;
                default:
                    break;
            }

            // Returns the first template listed for the Forms category and that subcategory, or
            // null when none are listed.
            return formsFactory.GetFormTemplateDefinitions(FormCategories.Forms, subCategory).FirstOrDefault();
        }
    }
}
