using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUICompanyPreferences
    {
        bool UseMultiCurrency2 { get; }
        bool ChangeableTransactions { get; }
        bool UseAccountantLinkCode { get; }
    }
}
