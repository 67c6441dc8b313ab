/*
 * Drives the detail screen for one deduction payroll category, loading a stored category or a new
 * one from the context's container object. After a record is loaded or created, related wages,
 * limit and exemption data from the current container are injected into the UI record. On save,
 * the record's business object and its employee link changes go into the container being
 * processed, and a successful process clears the dirty flag. It also builds localised period
 * option lists and delegates STP category lists and checks to an injected helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class DeductionPayrollCategoryDetailController : VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerRootEntity<IIntDeductionPayrollCategoryService, IDeductionPayrollCategory, UIDeductionPayrollCategory>
    {
        private readonly StpCategoryUiHelper _stpCategoryUiHelper;
        /// <summary>
        /// The parameterless constructor supplies a new helper; the other overload lets a caller
        /// pass its own.
        /// </summary>
        public DeductionPayrollCategoryDetailController() : this(new StpCategoryUiHelper())
        {
            
        }
        public DeductionPayrollCategoryDetailController(StpCategoryUiHelper stpCategoryUiHelper)
        {
            _stpCategoryUiHelper = stpCategoryUiHelper;
        }

        public DeductionPayrollCategoryContext Context => (DeductionPayrollCategoryContext)base.Context;

        /// <summary>
        /// Change is offered as a calculation basis here, but it is not one of the limit periods
        /// below.
        /// </summary>
        public List<KeyValuePair<DeductionCalculationBasisPeriod, string>> GetCalcBasisPeriod()
        {
            return new List<KeyValuePair<DeductionCalculationBasisPeriod, string>>
            {
                new KeyValuePair<DeductionCalculationBasisPeriod, string>(DeductionCalculationBasisPeriod.Week, DeductionCalculationBasisPeriod.Week.GetLocalisedText(ProductProfile)),
                new KeyValuePair<DeductionCalculationBasisPeriod, string>(DeductionCalculationBasisPeriod.Fortnight, DeductionCalculationBasisPeriod.Fortnight.GetLocalisedText(ProductProfile)),
                new KeyValuePair<DeductionCalculationBasisPeriod, string>(DeductionCalculationBasisPeriod.Annual, DeductionCalculationBasisPeriod.Annual.GetLocalisedText(ProductProfile)),
                new KeyValuePair<DeductionCalculationBasisPeriod, string>(DeductionCalculationBasisPeriod.Change, DeductionCalculationBasisPeriod.Change.GetLocalisedText(ProductProfile))
            };
        }
        /// <summary>
        /// The keys are PayrollLimitBasisPeriod values, while their display text comes from the
        /// matching DeductionCalculationBasisPeriod members.
        /// </summary>
        public List<KeyValuePair<PayrollLimitBasisPeriod, string>> GetLimitPeriod()
        {
            return new List<KeyValuePair<PayrollLimitBasisPeriod, string>>
            {
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Week, DeductionCalculationBasisPeriod.Week.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Fortnight, DeductionCalculationBasisPeriod.Fortnight.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Annual, DeductionCalculationBasisPeriod.Annual.GetLocalisedText(ProductProfile))
            };
        }
        public override IDeductionPayrollCategory GetDataObject()
        {
            // With no Id there is no stored record to fetch, so null is returned rather than
            // raising an error.
            if (this.EntInfo.Id == null)
                return null;
            var container = this.Context.GetContainerObject(Convert.ToInt32(this.EntInfo.Id));
            // A missing container and a container without a deduction category are both reported
            // as an entity-not-found error.
            if (container == null || container.DeductionPayrollCategory == null)
            {
                throw new HuxleyUIException(UIExceptionCode.EntityDoesNotExistException);
            }

            return container.DeductionPayrollCategory;
        }
        public override IDeductionPayrollCategory GetNewItem()
        {
            return this.Context.GetNewContainerObject().DeductionPayrollCategory;
        }

        protected override void OnAfterDataRecordLoaded(UIDeductionPayrollCategory dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            InjectBusinessObjectToUiObject(dataRecord);
        }

        protected override void OnAfterDataRecordCreated(UIDeductionPayrollCategory dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            InjectBusinessObjectToUiObject(dataRecord);
        }

        /// <summary>
        /// The container is fetched without an id for both loaded and new records; if none exists
        /// the record is left without the wages, limit and exemption data.
        /// </summary>
        private void InjectBusinessObjectToUiObject(UIDeductionPayrollCategory dataRecord)
        {
            var container = this.Context.GetContainerObject();
            if (container == null)
            {
                return;
            }
            dataRecord.InjectIWagesPayrollCategoryBusinessObject(container.WagesPayrollCategory, container.WagesGroupPayrollCategory);
            dataRecord.InjectLimitedPayrollCategoryBusinessObject(container.LimitPayrollCategory, container.LimitGroupPayrollCategory);
            dataRecord.InjectExemptBusinessObject(container.NewDeductionExemptPayrollCategoryRef, container.AllAllowableExemptions);
        }

        /// <summary>
        /// Any guard leaves the container untouched: it is not a deduction container, it already
        /// holds a category, or the record reports it cannot be saved.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            var deductionContainer = container as IDeductionPayrollCategoryContainer;
            if (deductionContainer == null)
            {
                return;
            }
            if (deductionContainer.DeductionPayrollCategory != null)
            {
                return;
            }
            if (!DataRecord.CanPerformSave)
            {
                return;
            }
            deductionContainer.DeductionPayrollCategory = this.DataRecord.BusinessObject;
            // ToList places new lists in the container, so later edits to the record's collections
            // do not change what is processed.
            if (DataRecord.AddLinkedEmployees != null)
                deductionContainer.AddLinkedEmployees = DataRecord.AddLinkedEmployees.ToList();
            if (DataRecord.RemoveLinkedEmployees != null)
                deductionContainer.RemoveLinkedEmployees = DataRecord.RemoveLinkedEmployees.ToList();
            // Only records implementing IUIValidatableLocal add their own validation results to
            // the shared list.
            var validatableObject = DataRecord as IUIValidatableLocal;
            if (validatableObject != null)
                results.AddRange(validatableObject.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // The dirty flag is cleared only after processing succeeds, so a failed save leaves
            // the record marked as changed.
            DataRecord.ResetIsDirty();
        }

        // Stp Categories
        public IEnumerable<KeyValuePair<STPCategory, string>> GetStpCategoryList()
        {
            return _stpCategoryUiHelper.GetStpCategoryList(ProductProfile, PayrollCategoryType.Deduction);
        }

        public IEnumerable<KeyValuePair<STPCategory, string>> GetStp2CategoryList()
        {
            return _stpCategoryUiHelper.GetStp2CategoryList(ProductProfile, PayrollCategoryType.Deduction);
        }

        /// <summary>
        /// Both STP properties delegate to the helper; the ETP check reads DataRecord, so it needs
        /// a loaded record.
        /// </summary>
        public bool IsRegisterForStpPhase2 => _stpCategoryUiHelper.IsRegisteredForStpPhase2(Context);

        public bool IsStp2EtpPayrollCategory => _stpCategoryUiHelper.IsEtpPayrollCategory(this.DataRecord.Stp2Category);
    }
}
