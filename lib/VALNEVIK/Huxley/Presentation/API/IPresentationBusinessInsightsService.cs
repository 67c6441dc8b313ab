using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Figures of the business drawn from the company file for the insight tiles.</summary>
    public interface IPresentationBusinessInsightsService : IServiceBase
    {
        Dictionary<int, int> GetUnallocatedTransactionCounts(DateTime dateFrom, DateTime dateTo, List<int> accountIds);
    }
}
