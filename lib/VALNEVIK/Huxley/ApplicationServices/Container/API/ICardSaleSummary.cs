using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A customer's open invoices, orders and credits as read with a payment being entered.</summary>
    public interface ICardSaleSummary
    {
        IBusinessObject Card { get; }
        IEnumerable<ISaleRegisterSummary> SaleOpenInvoicesSummary { get; }
        IEnumerable<ISaleRegisterSummary> SaleOrdersSummary { get; }
        IEnumerable<ISaleRegisterSummary> SaleReturnsSummary { get; }
    }
}
