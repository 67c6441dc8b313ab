/*
 * Shows a card's jobs that still need reimbursing or are already reimbursed. Both lists are read
 * from a container object held by JobReimburseContext. GetDataObjectList also stores the card the
 * container carries, which CustomerName reads. When PerformSave is set,
 * SetContainerWithObjectsToProcess puts the ticked jobs into the container for processing. After
 * processing succeeds the rows are marked clean, and after a successful save the container is
 * rebuilt once before suppression is restored.
 */
#region using

using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PurchasesAU;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Common.Utilities.Exceptions;
using VALNEVIK.Huxley.Common.Utilities.Utilities;
using VALNEVIK.Huxley.Log;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Common.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Base;
using VALNEVIK.Huxley.UI.Model.Common;
using VALNEVIK.Huxley.UI.Model.Constants;
using VALNEVIK.Huxley.UI.Model.Constants.Reimburse;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using UIJobReimburseSummary = VALNEVIK.Huxley.UI.Model.Facades.Reimburse.UIJobReimburseSummary;
using VALNEVIK.Huxley.UI.Model.Search;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using Huxley.Application.Localisation;
using Utilities = VALNEVIK.Huxley.UI.Model.Common.Utilities;

#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Reimburse
{
    public class JobReimburseController : BaseControllerBusinessObject<IPresentationService, IJobReimburseSummary, UIJobReimburseSummary>
    {
        #region Constructors

        public JobReimburseController()
        {
            // Normal resets keep the context's container, so the loaded lists survive; only
            // SaveChangesOnAfterSaveSuccess lifts this, and only for one reset.
            OnResetDataSuppressResetContextContainer = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether perform save or not.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if perform save; otherwise, <c>false</c>.
        /// </value>
        public bool PerformSave { get; set; }

        private bool _isReimbursed;

        /// <summary>
        /// Gets or sets a value indicating whether the entered expenses are not yet reimbursed or already reimbursed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if expenses ar already reimbursed; otherwise, <c>false</c>.
        /// </value>
        public bool IsReimbursed
        {
            get { return _isReimbursed; }
            set { _isReimbursed = value; }
        }

        private ICard _card;

        /// <summary>
        /// Gets or sets the card.
        /// </summary>
        /// <value>
        /// The card.
        /// </value>
        public ICard Card
        {
            get { return _card; }
            set { _card = value; }
        }

        /// <summary>
        /// Gets the customer name.
        /// </summary>
        /// <value>
        /// The customer name.
        /// </value>
        public string CustomerName
        {
            // Individuals show as Name, then a comma and Name2, and companies show as CompanyName;
            // this needs _card, which GetDataObjectList sets.
            get { return _card.IsIndividual ? _card.Name + ", " + _card.Name2 : _card.CompanyName; }
        }

        public bool ChangeableTransactions
        {
            get { return CompanyPreferences == null || CompanyPreferences.ChangeableTransactions; }
        }

        private JobReimburseContext Context
        {
            // Hides the base Context behind the job-reimburse type; it is null if the base context
            // is of another type.
            get { return base.Context as JobReimburseContext; }
        }

        #endregion
            
        #region Methods

        protected override IEnumerable<IJobReimburseSummary> GetDataObjectList()
        {
            // The first parameter, when present, is the employee type passed to the container;
            // otherwise 0 is used.
            int employeeType = 0;

            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length > 0)
                {
                    employeeType = (int)EntInfo.Parameters[0];
                }
            }

            var containerObject = Context.GetContainerObject((int)EntInfo.Id, employeeType);

            _card = containerObject.Card;
                
            // IsReimbursed chooses between the container's reimbursed list and its
            // still-to-reimburse list.
            return _isReimbursed ? containerObject.JobsReimbursed : containerObject.JobsToReimbursed;
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            
            // Lets this one reset rebuild the container so the saved jobs are reloaded, then turns
            // suppression back on for later resets.
            OnResetDataSuppressResetContextContainer = false;
            ResetData();
            OnResetDataSuppressResetContextContainer = true;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            // Jobs are added only to job-reimburse containers, and only when PerformSave is set.
            var reimburseContainer = container as IJobReimburseContainer;
            
            if (reimburseContainer == null)
                return;

            if (!PerformSave)
                return;

            // We already have Jobs reimbursed, prevent resaving
            if(reimburseContainer.JobsReimbursed != null)
                return;

            // If any row reports that it cannot be saved, nothing is filled and no validation
            // results are added. An empty list passes this check and yields an empty
            // JobsReimbursed.
            foreach (var job in DataList)
            {
                if (!job.CanPerformSave)
                    return;
            }
            
            reimburseContainer.IsReimbursed = IsReimbursed;
            reimburseContainer.JobsReimbursed = new List<IJobReimburseSummary>();

            // Ticked rows are added as their business objects in list order; unticked rows are
            // left out.
            for (int i = 0; i < DataList.Count; i++)
            {
                if (DataList[i].Checked)
                    reimburseContainer.JobsReimbursed.Add(DataList[i].BusinessObject);
            }

            // The current record's local rules are checked after the jobs are filled in, and their
            // results are added to the caller's list.
            IUIValidatableLocal checkLocalValidationRules = DataRecord;
            
            if (checkLocalValidationRules != null)
            {
                results.AddRange(checkLocalValidationRules.ValidationResultsLocal());
            }            
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            // Clears the dirty flag on every row so the processed jobs no longer count as changed.
            foreach (var job in DataList)
            {
                job.ResetIsDirty();
            }
        }

        #endregion
    }
}
