/*
 * Backs a review screen where each reportable transaction summary has a check box that is compared
 * with its taxable payments reporting flag. The list comes from the context's container, queried
 * with a filter built lazily for Year, which is read from the first entity parameter. When objects
 * are processed, the container receives only the rows whose check box differs from their flag,
 * each as a DTO carrying the flipped flag.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Purchases;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    public class ReviewReportableTransactionsController : BaseControllerBusinessObject<IPresentationReportablePaymentsService, IReportableTransactionsSummary, UIReportableTransactionsSummary>, ICheckedItemController
    {
        private UIReviewReportableTransactionsFilter _reportableTransactionsFilter;
        private int _year;

        public UIReviewReportableTransactionsFilter ReportableTransactionsFilter
        {
            get
            {
                if (_reportableTransactionsFilter == null)
                {
                    _reportableTransactionsFilter = new UIReviewReportableTransactionsFilter();
                    // The filter is built once, on first read, from Year; a filter given through
                    // the setter is kept as it is.
                    _reportableTransactionsFilter.UpdateFilter(Year);
                }

                return _reportableTransactionsFilter;
            }
            set { _reportableTransactionsFilter = value; }
        }

        public int Year
        {
            get
            {
                // Zero marks the year as not yet resolved; after the first read it is at least
                // 2013 and so stays cached.
                if (_year == default(int))
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Any())
                        {
                            var parameter = EntInfo.Parameters[0];
                            if (parameter is int)
                                _year = (int) parameter;
                        }
                    }

                    // A missing, empty or non-int parameter leaves the year at 0, and any year
                    // before 2013, such as 2010, is raised to 2013.
                    if (_year < 2013)
                        _year = 2013;
                }

                return _year;
            }
        }

        public new IReviewReportableTransactionsContext Context
        {
            get { return (IReviewReportableTransactionsContext) base.Context; }
        }

        public IEnumerable<IUICheckable> CheckedItems
        {
            // Evaluated lazily, so each enumeration reflects the current check states; every item
            // in DataList must implement IUICheckable.
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }

        protected override IEnumerable<IReportableTransactionsSummary> GetDataObjectList()
        {
            IReviewReportableTransactionsContainer contextContainer = Context.GetReportableTransactionsContainer(ReportableTransactionsFilter.ConvertToDTO());
            // A missing container or list yields an empty sequence, so this method never returns
            // null.
            if (contextContainer == null)
                return Enumerable.Empty<IReportableTransactionsSummary>();

            var reportableTransactionsList = contextContainer.ReportableTransactionsList;
            if (reportableTransactionsList == null)
                return Enumerable.Empty<IReportableTransactionsSummary>();

            return reportableTransactionsList;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            (container as IReviewReportableTransactionsContainer).ChangedTransactionList = GetChangedTransactions();
        }
        internal IEnumerable<IReportablePaymentDTO> GetChangedTransactions()
        {
            // For a row the user checked whose flag is false, the DTO carries true, so the flag
            // sent always equals the check state; ToList fixes the result at call time.
            return DataList.Where(summary => summary.Checked != summary.TaxablePaymentsReporting).Select(transaction => new ReportablePaymentDTO
            {
                Id = transaction.Id,
                TaxablePaymentsReporting = !transaction.TaxablePaymentsReporting,
                TransactionType = transaction.TransactionType
            }).Cast<IReportablePaymentDTO>().ToList();
        }

        public IEnumerable<KeyValuePair<System.Enum, string>> GetReportableTransactionOptions()
        {
            // One pair per value of ReportableTransactionOptions, with the enum value as key and
            // its localised text for the product profile as the display string.
            return System.Enum.GetValues(typeof(ReportableTransactionOptions)).Cast<ReportableTransactionOptions>().Select(reportableOptions => new KeyValuePair<System.Enum, string>(reportableOptions, reportableOptions.GetLocalisedText(ProductProfile))).ToList();
        }
    }
}
