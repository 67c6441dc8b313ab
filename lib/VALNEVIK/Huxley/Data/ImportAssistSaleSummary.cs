/*
 * One sale row in an import-assist listing: record id, sale register type, invoice number,
 * customer, total amount and balance due.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.MPS.ImportAssist;

namespace VALNEVIK.Huxley.Data
{
    public class ImportAssistSaleSummary : IImportAssistSaleSummary
    {
        public int RecordId { get; set; }
        public SaleRegisterType SalesType { get; set; }
        public string InvoiceNumber { get; set; }
        public string CustomerName { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal BalanceDue { get; set; }
    }
}
