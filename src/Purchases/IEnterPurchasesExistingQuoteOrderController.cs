/*
 * Declares a lookup that returns existing purchase quotes and orders as purchase register entries.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public interface IEnterPurchasesExistingQuoteOrderController
    {
        IEnumerable<IUIPurchaseRegister> GetQuotesAndOrdersForSupplierById();
    }
}
