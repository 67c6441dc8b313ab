using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUICompanySettings
    {
        ICurrencyFormat LocalCurrencyFormat { get; }
        DateTime? PurgeDate { get; }
        VALNEVIK.Huxley.API.Entities.ICompanySettings BusinessObject { get; }
        int DefaultSaleLayout { get; }
        int DefaultPurchaseLayout { get; }
    }
}
