/*
 * Holds reportable transaction summaries and a separate sequence of reportable payment DTOs for
 * changed entries; both start null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ReviewReportableTransactionsContainer : IReviewReportableTransactionsContainer
    {
        public IEnumerable<IReportableTransactionsSummary> ReportableTransactionsList { get; set; }
        public IEnumerable<IReportablePaymentDTO> ChangedTransactionList { get; set; }
    }
}
