/*
 * A plain, settable line of the batchable report catalogue.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reporting
{
    public class UIReportBatchLine : IRptBatchLine
    {
        public string Group { get; set; }
        public string SubGroup { get; set; }
        public ReportTypes ReportType { get; set; }
        public string Name { get; set; }
    }
}
