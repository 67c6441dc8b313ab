/*
 * Supplies pending sales summaries fetched from the business insights service, using the current
 * display options and the order and quote labels.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights;
using System.Collections.Generic;
namespace VALNEVIK.Huxley.UI.Controllers.BusinessInsights
{
    public class BusinessInsightsPendingSalesController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsPendingSalesSummary, UIBusinessInsightsPendingSalesSummary>
    {
        private PendingSalesDisplayOptions _displayOptions;
        public bool SummaryAnalysisMode { get; set; }
        public string OrderLabel { get; set; }
        public string QuoteLabel { get; set; }

        public PendingSalesDisplayOptions DisplayOptions
        {
            get {
                return _displayOptions;
            }
            set
            {
                _displayOptions = value;
                // Each assignment stores the value and then calls ResetData(true), so later loads
                // use the new options.
                ResetData(true);
            }

        }
        public BusinessInsightsPendingSalesController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        protected override IEnumerable<IBusinessInsightsPendingSalesSummary> GetDataObjectList()
        {
            // OrderLabel and QuoteLabel are read when this runs, so they must be set before data
            // is loaded.
            return ObjectService.GetPendingSales(DisplayOptions, OrderLabel, QuoteLabel);
        }
    }
}
