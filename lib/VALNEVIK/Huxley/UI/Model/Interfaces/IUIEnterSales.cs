using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A quote, order or invoice being entered on the sales screen.</summary>
    public interface IUIEnterSales : IUISalesRegister, IUIObject
    {
        new UICardLookup Card { get; set; }
        string Comment { get; set; }
        UITaxCode CustomerTaxCode { get; set; }
        UITaxCode FreightTaxCode { get; set; }
        /// <summary>The memo a sale takes when none is entered.</summary>
        string DefaultMemo { set; }
        UIDocumentAction DeliveryStatus { get; set; }
        UICardLookup SalesPerson { get; set; }
        UIShippingMethodLookup ShippingMethod { get; set; }
        bool IsTaxInclusive { get; set; }
        bool IsCloning { get; set; }
        IEnumerable<IUIEnterSalesLineBase> GetLines();
        IUIEnterSalesLineBase GetFreightLine();
    }
}
