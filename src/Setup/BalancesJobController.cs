/*
 * Loads and saves the budget lines of one job for balance entry. Setting CurrentJob stores the job
 * and resets the data, which reloads GetDataObjectList from the balances job container for that
 * job's Id. GetJobParameter builds that job from the first entity parameter. On save, only dirty
 * UIJobBudget objects pass the filter, and only they are placed in the container. The job itself
 * is never put into the save.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Budgets;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lookups;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.API.Model;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Recipes;

using VALNEVIK.Huxley.UI.Controllers;

namespace VALNEVIK.Huxley.UI.Controllers.Setup {
	public class BalancesJobController:VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerRootEntity<VALNEVIK.Huxley.API.Services.Entities.IIntJobBudgetService, VALNEVIK.Huxley.API.Entities.IJobBudget, UIJobBudgetList,UIJobBudget>
	{

        /// <summary>
        /// Holds the job whose budgets are listed. While it is null, GetDataObjectList returns null
        /// instead of a list.
        /// </summary>
        private UIJob _currentJob;

		/// <summary>
		/// Uses the base context directly when it is a BalancesJobContext. Otherwise it wraps the
		/// base context in a new one on every read.
		/// </summary>
		private VALNEVIK.Huxley.UI.Model.Context.BalancesJobContext Context  {
			get{
					if(base.Context is VALNEVIK.Huxley.UI.Model.Context.BalancesJobContext)
						return base.Context as VALNEVIK.Huxley.UI.Model.Context.BalancesJobContext;
					else
						return new VALNEVIK.Huxley.UI.Model.Context.BalancesJobContext(base.Context );			
				}
		}
		
		#region Implementation of abstract members
		
		protected override System.Collections.Generic.IEnumerable<VALNEVIK.Huxley.API.Entities.IJobBudget> GetDataObjectList() {
			List<IJobBudget> jobBudgets = new List<IJobBudget>();
			if (_currentJob != null){
				// The starting empty list is only a placeholder: when a job is set, it is replaced
				// by the container's JobBudgets.
				jobBudgets = Context.GetBalancesJobContainer(_currentJob.Id).JobBudgets;
            }
            else
            {
                return null;
            }
			return jobBudgets;
		}
		
    	#region Parameters

        public UIJob CurrentJob
        {
            get { return _currentJob; }
            set
            {
                _currentJob = value;
                // ResetData runs after the field changes, so the reload reads budgets for the new
                // job rather than the old one.
                ResetData();
            }
        }

        public UIJob GetJobParameter()
        { 
		    if (EntInfo.Parameters != null)
		    {
		        // Parameter 0 must be a boxed int job id. The cast throws for any other type.
		        var id = (int)EntInfo.Parameters[0];
		        var job = Context.CreateService<IJobService>().GetItemById(id);

		        // Null comes back both when there are no parameters and when no job has that id.
		        // The UI job gets this controller's context before it is returned.
		        if (job != null)
		        {
		            var uiJob = this.ConstructUIModel<IJob, UIJob>(job);
		            uiJob.SetContext(Context);
		            return uiJob;
		        }
                return null;
            }
		    return null;
        }

        /// <summary>
        /// Filters the objects to update down to only the jobbudgets.
        /// </summary>
        /// <param name="uiObjectsToSave"></param>
        /// <returns></returns>
        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            // Dirty objects of other types, such as the job, are dropped here before the container
            // step runs.
            return uiObjectsToSave.OfType<UIJobBudget>().Where(x => x.IsDirty);
        }

        #endregion


		/// <summary>
		/// Only add the budget to the save container. The job is not allowed to update.
		/// </summary>
		/// <param name="container"></param>
		/// <param name="results"></param>
		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);
			var balances = container as IBalancesJobContainer;
			if (balances == null) return;
			// A JobBudgets list that is already set is not rebuilt, so budgets are not added
			// twice.
			if (balances.JobBudgets != null) return;

			balances.JobBudgets = new List<IJobBudget>();

			foreach (UIJobBudget e in DataList.OfType<UIJobBudget>().Where(t => t.IsDirty))
			{
				// Dirty budgets that cannot be saved are left out, and so are their validation
				// results.
				if (e.CanPerformSave)
				{
					balances.JobBudgets.Add(e.BusinessObject);
					var listobject = e.BusinessObject as IUIValidatableLocal;
					if (listobject != null) results.AddRange(listobject.ValidationResultsLocal());
				}
			}
		}

		#endregion
		
	}
}
