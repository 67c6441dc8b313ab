using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A customer with what it owes on its open invoices and returns, or a supplier with what is owed to it on its open bills.</summary>
    public class UICardBalance : UIObject<ICardLookup>
    {
        public UICardBalance()
        {
        }

        public UICardBalance(ICardLookup card) : base(card)
        {
        }

        public int CustomerId => BusinessObject.Id;

        public string CardId => BusinessObject.Identifier;

        public string CustomerName => BusinessObject.Name;

        public decimal BalanceDue => BusinessObject.Type == CardType.Supplier
            ? Context?.CreateService<IPresentationPurchasesService>().GetAllPurchaseRegisterSummary(BusinessObject.Id, null, DateTime.MaxValue).Where(p => p.PurchaseType == PurchaseRegisterType.Bill).Sum(p => p.BalanceDue) ?? 0
            : Context?.CreateService<IPresentationSalesService>().GetAllSaleRegisterSummary(BusinessObject.Id, null, DateTime.MaxValue)
                .Where(s => s.Status == SaleRegisterStatus.OpenInvoice).Sum(s => s.BalanceDue) ?? 0;
    }
}
