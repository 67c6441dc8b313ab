using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPrintInvoicesContext : IUIContext, IUIContainerProcessContext
    {
        bool IsPrintInvoiceEmailContext { get; }
        IPrintInvoicesContainer GetPrintInvoicesBothContainer(IInvoiceSummaryFilter printFilter, IInvoiceSummaryFilter emailFilter);
    }
}
