using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The job detail screen's context; it keeps the job it loaded with its customer and header job.</summary>
    public class JobDetailContext : UIContext
    {
        private IJobDetailContainer _container = new JobDetailContainer();

        public JobDetailContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The job of that id with its customer card and header job, or null when it is not stored.</summary>
        public IJobDetailContainer GetJobContainerObjectById(int jobId)
        {
            var jobService = CreateService<IJobService>(false);
            var job = jobService.GetItemById(jobId);
            if (job == null)
            {
                return null;
            }
            _container = new JobDetailContainer
            {
                Job = job,
                CustomerCard = job.CustomerCardId.HasValue ? CreateService<ICardService>(false).GetItemById(job.CustomerCardId.Value) : null,
                ParentJob = job.ParentJobId.HasValue ? jobService.GetItemById(job.ParentJobId.Value) : null
            };
            return _container;
        }

        public IJobDetailContainer GetContainerObject()
        {
            return _container;
        }
    }
}
