/*
 * Lists and saves the job balances that belong to one selected job. Setting CurrentJob resets the
 * data, which reloads the list from the context's container for that job's id; with no job the
 * list is empty. On save, dirty balances that can be saved are copied into the job balances
 * container with their opening balances, and their local validation results are collected. After
 * successful processing every record has its dirty flag cleared. GetJobParameter turns the first
 * entry parameter, a job id, into a UI job bound to this context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.CodeAnnotations;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Resources;
using static VALNEVIK.Huxley.UI.Resources.Constants;
using VALNEVIK.Huxley.UI.Framework.Exception;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    [Serializable]
    [Obfuscation(Exclude = false, ApplyToMembers = false)]
    public class JobBalancesController : BaseControllerRootEntity<IIntJobBalanceService, IJobBalance, UIJobBalanceList, UIJobBalance>
    {
        #region Properties

        /// <summary>
        /// Typed view of the base context. The cast throws if the base context is not a
        /// JobBalancesContext.
        /// </summary>
        public new JobBalancesContext Context
        {
            get { return (JobBalancesContext)base.Context; }
        }

        [MethodName("CurrentJob")]
        [Obfuscation(Exclude = true, ApplyToMembers = false)]
        public UIJob CurrentJob
        {
            get
            {
                return _currentJob;
            }
            set
            {
                // Assigning a job resets the data so the list is reloaded for that job. Assigning
                // the same job again still triggers a reset.
                _currentJob = value;
                ResetData();
            }
        }


        #endregion

        #region Methods

        #endregion

        #region CRUD overrides
        protected override IEnumerable<IJobBalance> GetDataObjectList()
        {
            if (_currentJob == null)
            {
                return Enumerable.Empty<IJobBalance>();
            }
            // The job Id goes through Convert.ToInt32, so a null Id becomes 0 rather than
            // throwing.
            var container = Context.GetContainerObject(Convert.ToInt32(_currentJob.Id));
            if (container == null)
            {
                // A missing container for a selected job is an error, unlike having no job, which
                // gives an empty list.
                throw new HuxleyUIException(UIExceptionCode.JobBalancesContainerIsNull);
            }
            else
            {
                return container.JobBalanceList;
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Base processing runs first. A non-job-balances container then gets nothing more.
            base.SetContainerWithObjectsToProcess(container, results);
            var jobBalancesContainer = container as IJobBalancesContainer;
            if (jobBalancesContainer == null)
            {
                return;
            }

            // A list already set on the container is kept as it is, so the balances are filled
            // only once per container.
            if (jobBalancesContainer.JobBalanceList != null)
            {
                return;
            }

            jobBalancesContainer.JobBalanceList = new List<IJobBalance>();
            jobBalancesContainer.JobBalancesUpdatedList = new Dictionary<IJobBalance, decimal>();
            // Only dirty records that report CanPerformSave are sent. The dictionary is keyed on
            // the business object, so Add throws ArgumentException if two records share one
            // business object.
            foreach (var jobBalance in DataList.OfType<UIJobBalance>().Where(t => t.IsDirty))
            {
                if (jobBalance.CanPerformSave)
                {
                    jobBalancesContainer.JobBalancesUpdatedList.Add(jobBalance.BusinessObject, jobBalance.OpeningBalance);
                    jobBalancesContainer.JobBalanceList.Add(jobBalance.BusinessObject);
                    var validatableObject = jobBalance.BusinessObject as IUIValidatableLocal;
                    if (validatableObject != null)
                    {
                        results.AddRange(validatableObject.ValidationResultsLocal());
                    }
                }
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Every record in the list has its dirty flag reset, not only the ones that were sent.
            foreach (var jobBalance in DataList)
            {
                jobBalance.ResetIsDirty();
            }
        }

        #endregion

        private UIJob _currentJob;

        public UIJob GetJobParameter()
        {

            // Expects the first parameter to be a boxed int job id. The unboxing cast throws for
            // any other type, and indexing an empty parameter collection throws.
            if (EntInfo.Parameters != null)
            {
                int jobID = (int)EntInfo.Parameters[0];

                IJobService jobService = Context.CreateService<IJobService>(false);
                var jobSearch = jobService.GetItemById(jobID);
                // An unknown job id gives null, the same result as having no parameters.
                if (jobSearch != null)
                {
                    var jobUIObject = ConstructUIModel<IJob, UIJob>(jobSearch);
                    // The UI job is given this controller's context before it is returned.
                    jobUIObject.SetContext(Context);

                    return jobUIObject;
                }
            }

            return null;
        }
    }
}
