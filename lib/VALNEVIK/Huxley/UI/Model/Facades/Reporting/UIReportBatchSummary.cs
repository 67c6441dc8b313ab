/*
 * Shows a report batch's id and name as read-only values read from its summary.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reporting
{
    public class UIReportBatchSummary : UIObject<IReportBatchSummary>
    {
        public UIReportBatchSummary()
        {
        }

        public UIReportBatchSummary(IReportBatchSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string BatchName => BusinessObject.BatchName;
    }
}
