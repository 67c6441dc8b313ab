/*
 * Handles a single job. It lists every job ordered as a tree: each root job comes first, followed
 * by its children, depth first. New records are filled with defaults and with values taken from
 * the entity parameters. Existing jobs are loaded by id from the JobDetailContext container, and
 * the container's customer card and parent job are reused when their ids match. On save, the
 * record's business object and its local validation results are placed in the job detail
 * container. After a delete, the cached job lookups are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Jobs
{
    public class JobController : BaseControllerRootEntity<IJobService, IJob, UIJobList, UIJob>
    {
        protected override IEnumerable<IJob> GetDataObjectList()
        {
            // Cast throws when the list is enumerated if any returned item does not implement
            // IIntJob, so every job from the service must be one.
            var allJobs = ObjectService.GetAllItems().Cast<IIntJob>();
            return OrderedJobs(allJobs);
        }

        /// <summary>
        /// Builds a depth-first pre-order. Roots are jobs without a ParentJobId, sorted by
        /// Identifier, and each is followed by its children, also sorted by Identifier. Example:
        /// roots A (Id 1) and B (Id 2), with C whose parent is 1, give A, C, B. A job whose
        /// ParentJobId matches no listed job is never reached and is left out.
        /// </summary>
        public IEnumerable<IJob> OrderedJobs(IEnumerable<IIntJob> allJobs)
        {
            var orderedJobs = new List<IIntJob>();
            var jobList = allJobs.ToList();
            foreach (var job in jobList.Where(x => !x.ParentJobId.HasValue).OrderBy(y => y.Identifier))
                ProcessChildren(jobList, orderedJobs, job);
            return orderedJobs;
        }

        /// <summary>
        /// Parameters[0] may be a UICard, a UICardSummary or a string job number, and Parameters[1]
        /// may be a bool header flag. Anything else leaves the defaults set above.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIJob dataRecord)
        {
            dataRecord.JobName = Languages.JobDetail_DefaultJobName;
            dataRecord.IsJobInactive = false;

            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Any())
                {
                    if (EntInfo.Parameters[0] is UICard)
                    {
                        var customerCard = (UICard)EntInfo.Parameters[0];
                        // The service is only checked for null here; the card passed in is
                        // assigned as it stands.
                        var serviceObject = (ICardService)Context.CreateService<ICardService>(false);
                        if (serviceObject != null)
                            dataRecord.CustomerCard = customerCard;
                    }

                    else if (EntInfo.Parameters[0] is UICardSummary)
                    {
                        var customerCardSummary = (UICardSummary)EntInfo.Parameters[0];
                        var cardService = (ICardService)Context.CreateService<ICardService>(false);
                        if (cardService != null)
                        {
                            // The summary supplies only the Id, so the full card is fetched. If no
                            // card is found, CustomerCard stays unset.
                            var customerCard = cardService.GetItemById(customerCardSummary.Id);
                            if (customerCard != null)
                                dataRecord.CustomerCard = new UICard(customerCard);
                        }
                    }
                    if (EntInfo.Parameters.Length > 1)
                        if (EntInfo.Parameters[1] is bool)
                            dataRecord.IsJobHeader = (bool) EntInfo.Parameters[1];
                    // A separate if rather than else-if, but a card or summary is never a string,
                    // so at most one of the three branches assigns.
                    if (EntInfo.Parameters[0] is string)
                    {
                        // the IdentificationString when the record is a new one
                        var jobNumber = EntInfo.Parameters[0].ToString();
                        dataRecord.JobNumber = jobNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates to null if the base context is not a JobDetailContext.
        /// </summary>
        public JobDetailContext Context
        {
            get { return base.Context as JobDetailContext; }
        }

        /// <summary>
        /// A null Id returns null instead of loading a job. A container or job missing for a given
        /// id is reported as OutOfDate. Convert.ToInt32 throws if the Id cannot be converted.
        /// </summary>
        public override IJob GetDataObject()
        {
            if (EntInfo.Id == null)
                return null;

            var container = Context.GetJobContainerObjectById(Convert.ToInt32(EntInfo.Id));
            if (container == null || container.Job == null)
                throw new HuxleyUIException(UIExceptionCode.OutOfDate);

            return container.Job;
        }

        protected override void OnAfterDataRecordLoaded(UIJob dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            var container = Context.GetContainerObject();
            var customerCard = container.CustomerCard;
            // Reuses the container's card and parent job only when their ids match the business
            // object's foreign keys, so a stale container object is not attached.
            if (customerCard != null && customerCard.Id == dataRecord.BusinessObject.CustomerCardId)
                dataRecord.InjectCustomerICard(customerCard);

            var parentIJob = container.ParentJob;
            if (parentIJob != null && parentIJob.Id == dataRecord.BusinessObject.ParentJobId)
                dataRecord.InjectParentIJob(parentIJob);
        }

        protected override void OnAfterDeleteItem()
        {
            base.OnAfterDeleteItem();

            // Refreshes the job lookup cache so it no longer holds the deleted job.
            Context.RefreshLookupDataCache<Presentation.API.PresentationEntities.IJobLookup>();
        }

        /// <summary>
        /// Adds the job only if the container is a job detail container, does not already hold a
        /// job, and the record reports it can be saved. The record's local validation results are
        /// then appended to the caller's list.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var jobDetailContainer = container as IJobDetailContainer;
            if (jobDetailContainer == null)
                return;

            if (jobDetailContainer.Job != null)
                return;

            if (!DataRecord.CanPerformSave)
                return;

            jobDetailContainer.Job = DataRecord.BusinessObject;
            var uiValidatableLocal = DataRecord as IUIValidatableLocal;
            results.AddRange(uiValidatableLocal.ValidationResultsLocal());
        }

        public UIJobList GetChildJobs()
        {
            return new UIJobList(ObjectService.GetDetailJobs());
        }

        /// <summary>
        /// Reloads the job by id, flips IsVisible and saves it. A null argument does nothing.
        /// </summary>
        public void ToggleActiveStatus(UIJob uiJob)
        {
            if (uiJob != null)
            {
                var job = ObjectService.GetItemById(uiJob.Id);
                job.IsVisible = !job.IsVisible;
                ObjectService.UpdateItem(job);
            }
        }

        #region Private Methods
        /// <summary>
        /// Adds the job, then recurses into the children whose ParentJobId equals its Id. Recursion
        /// depth equals the depth of the tree.
        /// </summary>
        private void ProcessChildren(IEnumerable<IIntJob> allJobs, List<IIntJob> orderedJobs, IIntJob processJob)
        {
            var jobList = allJobs.ToList();
            orderedJobs.Add(processJob);
            var jobId = processJob.Id;
            foreach (var job in jobList.Where(x => x.ParentJobId == jobId).OrderBy(y => y.Identifier))
                ProcessChildren(jobList, orderedJobs, job);
        }
        #endregion
    }
}
