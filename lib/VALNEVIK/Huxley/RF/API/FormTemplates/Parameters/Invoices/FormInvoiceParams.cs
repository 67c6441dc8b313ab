using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices
{
    /// <summary>Which sale a form is printed for, with the kind of sale it is.</summary>
    public class FormInvoiceParams : FormPrintingParams
    {
        public FormInvoiceStatus InvoiceStatus { get; set; }
    }
}
