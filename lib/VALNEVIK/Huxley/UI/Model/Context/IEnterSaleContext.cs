using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IEnterSaleContext : IUIContext
    {
        /// <summary>Whether the screen enters a quote, an order or an invoice.</summary>
        EnterSalesFormType SaleFormType { get; set; }
        ISaleEventContainer GetSaleEventContainerById(int saleEventId, bool inReversalMode);
    }
}
