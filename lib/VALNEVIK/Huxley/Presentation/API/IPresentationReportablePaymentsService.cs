using System.Collections.Generic;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Payments to suppliers that may be reported as taxable payments, and their flags.</summary>
    public interface IPresentationReportablePaymentsService : IServiceBase
    {
        IEnumerable<IReportableTransactionsSummary> GetReportableTransactions(ReportableTransactionsFilterDTO filter);
        void UpdateReportablePayments(IEnumerable<IReportablePaymentDTO> payments);
    }
}
