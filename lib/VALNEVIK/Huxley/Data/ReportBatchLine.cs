/*
 * One line of a report batch, naming a single report type.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class ReportBatchLine : IReportBatchLine
    {
        public string ReportTypeName { get; set; }
    }
}
