/*
 * A transaction with an optional foreign currency id, which is set together with its code and
 * exchange rate in one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIForeignCurrencyTransaction
    {
        int? ForeignCurrencyId { get; }
        void SetCurrency(int? currencyId, string currencyCode, decimal exchangeRate);
    }
}
