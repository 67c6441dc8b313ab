using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices
{
    /// <summary>Which sale a form is printed for, with the kind of sale it is.</summary>
    public class FormInvoiceParams : FormPrintingParams
    {
        public FormInvoiceParams()
        {
        }

        public FormInvoiceParams(int recordId) : base(recordId)
        {
        }

        public FormInvoiceStatus InvoiceStatus { get; set; }
        public FormInvoiceType InvoiceType { get; set; }
    }
}
