using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Read-only queries over the company file for lists and lookups on screens.</summary>
    public interface IPresentationService : IServiceBase
    {
        IBaseBusinessEventSummary GetBaseBusinessEventSummaryById(int businessEventId);
        bool BankDepositOriginalEventIsNull(int businessEventId);
        bool BusinessEventJournalExist(int businessEventId, DateTime dateFrom, DateTime dateTo, int? accountId, SourceJournalType[] sourceJournals);
        bool JournalTransactionHasReconciledLineItemByBusinessEventId(int businessEventId);
        BusinessEventApprovedReconciledStatus GetBusinessEventApprovedReconciledStatus(int businessEventId);
        IEnumerable<IOpenEventSummary> GetOpenSaleEvents();
        IEnumerable<IOpenEventSummary> GetOpenPurchaseEvents();
    }
}
