using System;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A customer with what it owes on its open invoices and returns.</summary>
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

        public decimal BalanceDue => Context?.CreateService<IPresentationSalesService>().GetAllSaleRegisterSummary(BusinessObject.Id, null, DateTime.MaxValue)
            .Where(s => s.Status == SaleRegisterStatus.OpenInvoice).Sum(s => s.BalanceDue) ?? 0;
    }
}
