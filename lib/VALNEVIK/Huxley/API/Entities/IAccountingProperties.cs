/*
 * Read-only view of the fiscal calendar: the current fiscal year, the last fiscal month, the
 * number of periods, the conversion date and the rollover dates.
 */
using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IAccountingProperties
    {
        int CurrentFiscalYear { get; }
        int LastFiscalMonth { get; }
        int NumberPeriods { get; }
        DateTime ConvertDate { get; }
        DateTime? LastRolloverDate { get; }
        DateTime? RolloverReversalDate { get; }
        DateTime StartOfFinancialYear { get; }
    }
}
