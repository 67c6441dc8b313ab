using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A credit being applied to a customer's sales, with the finance charge and discounts (each with its settlement) saved with it.</summary>
    public interface IApplyToSaleContainer : IObjectContainer
    {
        ISettleSaleReturnEvent SettleSaleReturnEvent { get; set; }
        ISaleEvent FinanceCharge { get; set; }
        Dictionary<ISaleEvent, ISettleSaleReturnEvent> Discounts { get; set; }
    }
}
