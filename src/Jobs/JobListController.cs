/*
 * Lists job summaries on a background worker, reading them from the JobListContext container and
 * ordering them with the same root-then-children walk used for single jobs. Toggling visibility
 * and deleting go through an IJobService obtained from the context.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;

namespace VALNEVIK.Huxley.UI.Controllers.Jobs
{
    public class JobListController : BaseControllerBusinessObject<IPresentationService, IJobSummary, UIJobSummary>
    {
        public JobListController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        private JobListContext Context
        {
            get { return base.Context as JobListContext; }
        }

        protected override IEnumerable<IJobSummary> GetDataObjectList()
        {
            var container = Context.GetContainerObject();
            // Without a container the list is null rather than empty.
            return container == null ? null : OrderedJobs(container.Jobs);
        }

        /// <summary>
        /// allJobs is not materialised, so each recursion level enumerates the source sequence
        /// again. Orphaned summaries, whose parent is not in the list, are left out.
        /// </summary>
        private IEnumerable<IJobSummary> OrderedJobs(IEnumerable<IJobSummary> allJobs)
        {
            var orderedJobs = new List<IJobSummary>();
            foreach (var job in allJobs.Where(x => !x.ParentJobId.HasValue).OrderBy(y => y.Identifier))
                ProcessChildren(allJobs, orderedJobs, job);
            return orderedJobs;
        }

        #region private methods
        private void ProcessChildren(IEnumerable<IJobSummary> allJobs, List<IJobSummary> orderedJobs, IJobSummary processJob)
        {
            orderedJobs.Add(processJob);
            var jobId = processJob.Id;
            foreach (var job in allJobs.Where(x => x.ParentJobId == jobId).OrderBy(y => y.Identifier))
                ProcessChildren(allJobs, orderedJobs, job);
        }
        #endregion

        /// <summary>
        /// Reads the job through JobService, flips IsVisible and updates it. A null summary is
        /// ignored.
        /// </summary>
        public void ToggleActiveStatus(UIJobSummary uiJob)
        {
            if (uiJob != null)
            {
                var job = JobService.GetItemById(uiJob.Id);
                job.IsVisible = !job.IsVisible;
                JobService.UpdateItem(job);
            }
        }

        protected override IDeletingService GetDeletingService()
        {
            return JobService;
        }

        /// <summary>
        /// Calls CreateService on every access, so ToggleActiveStatus asks the context twice.
        /// </summary>
        private IJobService JobService
        {
            get { return Context.CreateService<IJobService>(false); }
        }
    }
}
