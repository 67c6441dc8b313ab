using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A named set of reports printed together.</summary>
    public interface IReportBatch : IAggregateRoot
    {
        string BatchName { get; set; }
        IList<IReportBatchLine> Lines { get; }
    }
}
