using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The sales register rows read from the company file.</summary>
    public interface IPresentationSalesService : IServiceBase
    {
        IEnumerable<ISaleRegisterSummary> GetAllSaleRegisterSummary(int? cardId, DateTime? fromDate, DateTime toDate);
        IEnumerable<ISaleRegisterSummary> GetSaleReturnsSummary(int? cardId);
    }
}
