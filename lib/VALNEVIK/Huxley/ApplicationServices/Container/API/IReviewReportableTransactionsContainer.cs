/*
 * Exposes the reportable transactions as a read-only sequence and takes back the changed ones as a
 * settable sequence of payment records.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IReviewReportableTransactionsContainer : IObjectContainer
    {
        IEnumerable<IReportableTransactionsSummary> ReportableTransactionsList { get; }
        IEnumerable<IReportablePaymentDTO> ChangedTransactionList { get; set; }
    }
}
