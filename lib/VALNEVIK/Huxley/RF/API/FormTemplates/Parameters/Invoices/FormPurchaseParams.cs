using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices
{
    /// <summary>Which purchase a form is printed for, with the kind of purchase it is.</summary>
    public class FormPurchaseParams : FormPrintingParams
    {
        public FormPurchaseParams()
        {
        }

        public FormPurchaseParams(int recordId) : base(recordId)
        {
        }

        public FormPurchaseStatus PurchaseStatus { get; set; }
        public FormPurchaseType PurchaseType { get; set; }
    }
}
