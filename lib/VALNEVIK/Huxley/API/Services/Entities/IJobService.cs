using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IJobService : IBusinessObjectService<IJob>, IDeletingService
    {
        IEnumerable<IJob> GetDetailJobs();
        /// <summary>The jobs done for the customer of that card.</summary>
        IEnumerable<IJob> GetJobsByCard(int cardId);
    }
}
