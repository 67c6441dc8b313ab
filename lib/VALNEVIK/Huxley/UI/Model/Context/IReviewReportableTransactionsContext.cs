/*
 * Contract for the review reportable transactions screen: a single call turns a filter into the
 * screen's container.
 */
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IReviewReportableTransactionsContext : IUIContext, IUIContainerProcessContext
    {
        IReviewReportableTransactionsContainer GetReportableTransactionsContainer(ReportableTransactionsFilterDTO filter);
    }
}
