/*
 * Lists reportable payments for the review screen through the presentation service and saves the
 * changes the screen reports. Saving raises SetContainerContents so the screen fills an empty
 * container. It then passes the changed payments to the service and raises
 * ProcessContainerSuccess.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the taxable payments review: lists the year's payments to suppliers and saves
    /// the reporting flags of those the screen changed.
    /// </summary>
    public class ReviewReportableTransactionsContext : UIContext, IReviewReportableTransactionsContext
    {
        public ReviewReportableTransactionsContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>
        /// The service is asked for on each use.
        /// </summary>
        private IPresentationReportablePaymentsService Payments => CreateService<IPresentationReportablePaymentsService>();

        public IReviewReportableTransactionsContainer GetReportableTransactionsContainer(ReportableTransactionsFilterDTO filter)
        {
            return new ReviewReportableTransactionsContainer { ReportableTransactionsList = Payments.GetReportableTransactions(filter) };
        }

        public void ResetContainer()
        {
        }

        public SaveResult ProcessContainerObject()
        {
            var container = new ReviewReportableTransactionsContainer();
            SetContainerContents?.Invoke(new SetContainerContentsArgs(container));
            // When no listener fills the list, it is null and an empty list is saved, so the
            // update call and the success event still happen.
            var changed = (container.ChangedTransactionList ?? Enumerable.Empty<IReportablePaymentDTO>()).ToList();
            Payments.UpdateReportablePayments(changed);
            // The notification carries true only when at least one payment changed.
            ProcessContainerSuccess?.Invoke(new NotificationArgs(changed.Any()));
            return new SaveResult { SavedObject = changed };
        }
    }
}
