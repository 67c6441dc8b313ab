/*
 * Holds a sale return settle event, a finance charge sale event, and discounts keyed by sale
 * event, so each sale event maps to one settle event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ApplyToSaleContainer : IApplyToSaleContainer
    {
        public ISettleSaleReturnEvent SettleSaleReturnEvent { get; set; }
        public ISaleEvent FinanceCharge { get; set; }
        public Dictionary<ISaleEvent, ISettleSaleReturnEvent> Discounts { get; set; }
    }
}
