/*
 * Holds a card as a general business object beside three sale register summary sequences for open
 * invoices, orders and returns; all four start null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class CardSaleSummary : ICardSaleSummary
    {
        public IBusinessObject Card { get; set; }
        public IEnumerable<ISaleRegisterSummary> SaleOpenInvoicesSummary { get; set; }
        public IEnumerable<ISaleRegisterSummary> SaleOrdersSummary { get; set; }
        public IEnumerable<ISaleRegisterSummary> SaleReturnsSummary { get; set; }
    }
}
