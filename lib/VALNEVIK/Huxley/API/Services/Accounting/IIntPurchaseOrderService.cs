using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.OrderQuote;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPurchaseOrderService : IPurchaseOrderService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
        bool IsPurchaseOrderItemLayout(int id);
        /// <summary>A new order like the one given, with nothing received on it.</summary>
        VALNEVIK.Huxley.API.Entities.IPurchaseOrder GetDuplicatePOWithoutRI(VALNEVIK.Huxley.API.Entities.IPurchaseOrder order);
        /// <summary>Gives the line at that index the tax code and the tax in its amount.</summary>
        void SetTax(VALNEVIK.Huxley.API.Entities.IPurchaseOrder order, int index, VALNEVIK.Huxley.Presentation.API.PresentationEntities.ITaxCodeLookup taxCode);
        /// <summary>Gives the line at that index the amount given (tax inclusive), the tax code and the tax in it.</summary>
        void SetTax(VALNEVIK.Huxley.API.Entities.IPurchaseOrder order, int index, VALNEVIK.Huxley.Presentation.API.PresentationEntities.ITaxCodeLookup taxCode, decimal amount);
        /// <summary>The next purchase number.</summary>
        string GetNextEventId();
        string GetNextMiscEventId();
        IPurchaseOrderMiscellaneousLine GetNewMiscellaneousLine();
        IPurchaseOrderProfessionalLine GetNewProfessionalLine();
        IPurchaseOrderFinancialLine GetNewLine();
    }
}
