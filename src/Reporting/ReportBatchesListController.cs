/*
 * Backs the list of report batches: summaries load on a background worker, sorted by batch name,
 * and are deleted through the report batch service. Once loading finishes, the base class's
 * completion event is passed on as DataListLoaded. Setting the compliance region in
 * OnAfterInitializedController fixes which batch-line map GetReportBatch uses, so that call must
 * come after initialization.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Reporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
    using VALNEVIK.Huxley.UI.Utilities;

    public class ReportBatchesListController : BaseControllerBusinessObject<IPresentationService, IReportBatchSummary, UIReportBatchSummary>
    {
        private Dictionary<string, IRptBatchLine> _batchReportDictionary;

        private IReportBatchService _reportBatchService;

        public event EventHandler DataListLoaded;

        public ReportBatchesListController()
            : base()
        {
            // Makes the base class fetch the list off the UI thread; completion is reported
            // through OnDataListLoadCompleted.
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += ReportBatchesListController_OnDataListLoadCompleted;
        }

        protected override void OnAfterInitializedController()
        {
            // The region is set before the map is read so the map matches the product's compliance
            // region.
            UIReportBatch.SetRegion(ProductProfile.ComplianceRegion);
            _batchReportDictionary = UIReportBatch.BatchLineDictionary;
        }

        #region Print Report Maniupulation

        public List<KeyValuePair<ReportBatchPeriod, string>> GetReportBatchPrintPeriodList()
        {
            var periodItems = new List<KeyValuePair<ReportBatchPeriod, string>>();
            // Relies on the period values between MonthToDate and LastYear being consecutive; each
            // one in that range, both ends included, gets an entry with its localised text.
            for (var i = ReportBatchPeriod.MonthToDate; i <= ReportBatchPeriod.LastYear; ++i)
            {
                periodItems.Add(new KeyValuePair<ReportBatchPeriod, string>(i, i.GetLocalisedText(ProductProfile)));
            }
            return periodItems;
        }

        #endregion
        
        /// <summary>
        /// Same reverse mapping as the edit controller: stored lines with names not found in the
        /// map are skipped.
        /// </summary>
        public UIReportBatch GetReportBatch(int id)
        {
            var dict = _batchReportDictionary;
            var reportBatch = ReportBatchService.GetItemById(id);
            UIReportBatch newReportBatch = new UIReportBatch();
            newReportBatch.Id = reportBatch.Id;
            newReportBatch.Name = reportBatch.BatchName;
            foreach (var line in reportBatch.Lines.ToList())
            {
                if (dict.ContainsKey(line.ReportTypeName))
                {
                    newReportBatch.BatchLines.Add(dict[line.ReportTypeName]);
                }
            }
            return newReportBatch;
        }

        private void ReportBatchesListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            // Re-raised with the original sender and arguments; nothing happens if no one has
            // subscribed.
            if (DataListLoaded != null)
            {
                DataListLoaded(sender, e);
            }
        }

        #region Protected

        protected override IEnumerable<IReportBatchSummary> GetDataObjectList()
        {
            return ObjectService.GetReportBatchSummaryList().OrderBy(a => a.BatchName);
        }

        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            // Only batch summaries are deleted; any other object type is ignored without error.
            var UIReportBatch = objectToDelete as UIReportBatchSummary;
            if (UIReportBatch != null && ReportBatchService != null)
            {
                ReportBatchService.DeleteItem(UIReportBatch.Id);
            }
        }

        protected IReportBatchService ReportBatchService
        {
            get
            {
                if (_reportBatchService == null)
                {
                    _reportBatchService = Context.CreateService<IReportBatchService>(false);
                }
                return _reportBatchService;
            }
        }

        #endregion
    }
}
