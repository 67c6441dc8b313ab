using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.OrderQuote;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPurchaseOrderService : IPurchaseOrderService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
        bool IsPurchaseOrderItemLayout(int id);
        /// <summary>The next purchase number.</summary>
        string GetNextEventId();
        string GetNextMiscEventId();
        IPurchaseOrderItemLine GetNewItemLine();
        IPurchaseOrderHeaderLine GetNewHeaderLine();
        IPurchaseOrderSubTotalLine GetNewSubTotalLine();
        IPurchaseOrderFreightLine GetNewFreightLine();
        IPurchaseOrderMiscellaneousLine GetNewMiscellaneousLine();
        IPurchaseOrderProfessionalLine GetNewProfessionalLine();
        IPurchaseOrderFinancialLine GetNewLine();
    }
}
