/*
 * A named report batch whose Lines each name a report type; one object serves as both the entity
 * and its summary.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ReportBatch : IReportBatch, IReportBatchSummary
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string BatchName { get; set; }
        public IList<IReportBatchLine> Lines { get; set; } = new List<IReportBatchLine>();
    }
}
