using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IAccountingProperties
    {
        int CurrentFiscalYear { get; }
        int LastFiscalMonth { get; }
        DateTime StartOfFinancialYear { get; }
    }
}
