/*
 * Read-only code and name of a currency, such as the local one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface ICurrencyFormat
    {
        string CurrencyCode { get; }
        string CurrencyName { get; }
    }
}
