/*
 * Edits the leave-in-advance settings of a pay run. The pay run parameters come from entity
 * parameter 0 and are cached on first use. The form works on a clone of their LeaveInAdvance
 * object, so edits reach the parameters only when saved. Saving first validates the business
 * object through the service, adds the record's local results, and then copies the two period
 * values back onto the parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class ProcessPayrollLeaveInAdvanceController : VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerBusinessObject<IPayRunValidationService, IPayRunLeaveInAdvance, UIPayRunLeaveInAdvance>
    {
        /// <summary>
        /// Filled lazily by the PayRunParameters property and reused afterwards.
        /// </summary>
        private IPayRunParameters _payRunParameters;

        #region Client Side Methods

        /// <summary>
        /// A clone is returned so that UI edits stay off the shared parameters until SaveChanges
        /// copies them across.
        /// </summary>
        public override IPayRunLeaveInAdvance GetDataObject()
        {
            return VALNEVIK.ARLive.Dynamic.ProjectionCloneUtility.Clone(PayRunParameters.LeaveInAdvance);
        }

        #endregion

        private IPayRunParameters PayRunParameters
        {
            get
            {
                if (_payRunParameters == null)
                {
                    // The caller must supply IPayRunParameters as parameter 0; if it is missing,
                    // every access throws instead of continuing with null.
                    _payRunParameters = EntInfo.GetParameter<IPayRunParameters>(0);
                    if (_payRunParameters == null)
                        throw new VALNEVIK.Huxley.API.HuxleyApplicationException("Please provide parameters[0] = IPayRunParameters");
                }
                return _payRunParameters;
            }
        }

        protected override void OnAfterDataRecordLoaded(UIPayRunLeaveInAdvance dataRecord)
        {
            // The payment frequency shown comes from the pay run filter, not from the
            // leave-in-advance object.
            dataRecord.PaymentFrequency = PayRunParameters.Filter.PaymentFrequency;
        }

        #region BaseController Overrides

        protected override IEnumerable<VALNEVIK.Huxley.UI.API.Base.IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<VALNEVIK.Huxley.UI.API.Base.IUIObject> uiObjects)
        {
            // A null set gives no validation results, so nothing blocks the save.
            if (uiObjects == null)
                return Enumerable.Empty<VALNEVIK.Huxley.UI.API.Base.IUIValidationResult>();

            // Single throws if the set holds no UIPayRunLeaveInAdvance or holds more than one.
            var payRunLeaveInAdvance = uiObjects.OfType<UIPayRunLeaveInAdvance>().Single();

            // A newly created reference data instance is passed, so validation uses nothing loaded
            // from the pay run.
            var refData = VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<VALNEVIK.Huxley.API.Projections.IPayRunValidationReferenceData>.NewInstance();

            // Service results are converted to UI results first, then the record's own local
            // results are appended to the same list.
            var validationResults = ObjectService.Validate(payRunLeaveInAdvance.BusinessObject, refData);
            var uiValidationResults = Context.AddFullObjectIValidationResultsToUIValidationResults(validationResults);
            uiValidationResults.AddRange(payRunLeaveInAdvance.ValidationResultsLocal());

            return uiValidationResults;
        }

        /// <summary>
        /// Save only writes back to the in-memory parameters, and the object is returned unchanged.
        /// </summary>
        protected override object SaveChangesPerformSave(object objectToSave)
        {
            SaveChanges();
            return objectToSave;
        }

        #endregion

        /// <summary>
        /// Only these two period fields are copied back; any other edits on the clone are not
        /// written to the parameters.
        /// </summary>
        public void SaveChanges()
        {
            PayRunParameters.LeaveInAdvance.LeaveInAdvancePeriod = DataRecord.LeaveInAdvancePeriod;
            PayRunParameters.LeaveInAdvance.StandardPayPeriod = DataRecord.StandardPayPeriod;
        }
    }
}
