/*
 * Exposes a sale summary's invoice number, customer and amounts read-only. It has only the
 * wrapping constructor, so it cannot be built empty. Each value is read from the wrapped summary
 * when asked.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist
{
    public class UIImportAssistSaleSummary : UIObject<IImportAssistSaleSummary>
    {
        public UIImportAssistSaleSummary(IImportAssistSaleSummary summary) : base(summary)
        {
        }

        public string InvoiceNumber => BusinessObject.InvoiceNumber;
        public string CustomerName => BusinessObject.CustomerName;
        public decimal TotalAmount => BusinessObject.TotalAmount;
        public decimal BalanceDue => BusinessObject.BalanceDue;
    }
}
