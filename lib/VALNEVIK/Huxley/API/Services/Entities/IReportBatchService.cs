/*
 * Gives report batches the generic contract together with deletion, plus a blank batch line.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IReportBatchService : IBusinessObjectService<IReportBatch>, IDeletingService
    {
        IReportBatchLine GetNewReportBatchLine();
    }
}
