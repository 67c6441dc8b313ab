/*
 * Loads, prepares and saves one entitlement payroll category for its detail screen, and checks
 * that the linked wage and exemption choices are filled in. GetDataObject and
 * OnAfterDataRecordLoaded both fetch the category's container from the context using the entity
 * id. The loaded record then receives the pieces of that container that it needs, along with the
 * UI form of the business rules. On save, SetContainerWithObjectsToProcess copies the record's
 * category, employee link changes and selected exemptions back into the container. It also gathers
 * the record's local validation results. The validation methods choose between two checks,
 * depending on whether the calculation basis is one of the payroll settings' default hourly
 * categories.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.API.Enums.Payroll;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Utilities;
using System;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class EntitlementDetailController : BaseControllerRootEntity<IIntEntitlementPayrollCategoryService, IEntitlementPayrollCategory, UIEntitlementPayrollCategory>
    {
        public EntitlementPayrollCategoryContext Context
        {
            get
            {
                // When the base context is not already an EntitlementPayrollCategoryContext, a new
                // wrapper is built around it on each access to this property.
                return base.Context as EntitlementPayrollCategoryContext ?? new EntitlementPayrollCategoryContext(base.Context);
            }
        }

        public override IEntitlementPayrollCategory GetDataObject()
        {
            // The entity id is converted to int because the container lookup is keyed by an
            // integer id.
            IEntitlementPayrollCategoryContainer container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            // A container with no category means the record no longer exists, so the screen
            // reports it as deleted by another user instead of opening an empty record.
            if (ReferenceEquals(container.PayrollCategory, null))
            {
                throw new HuxleyUIException(UIExceptionCode.RecordDeletedByAnotherUser);
            }

            return container.PayrollCategory;
        }

        public override IEntitlementPayrollCategory GetNewItem()
        {
            return Context.GetNewContainerObject().PayrollCategory;
        }

        protected override void OnAfterDataRecordLoaded(UIEntitlementPayrollCategory dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            // The container is fetched again here because the loaded record needs the container's
            // other members, not only the category that GetDataObject returned.
            IEntitlementPayrollCategoryContainer container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            // Only the Wages and Hourly basis types inject a calculation-basis category; any other
            // type leaves the record without one.
            if (dataRecord.BusinessObject.CalculationBasisPayrollCategory.PayrollCategoryTypeEnum ==
                EntitlementCalculationBasisPayrollCategoryType.Wages)
            {
                dataRecord.InjectCalculationBasisCategory(container.WagesPayrollCategory);
            }
            else if (dataRecord.BusinessObject.CalculationBasisPayrollCategory.PayrollCategoryTypeEnum ==
                     EntitlementCalculationBasisPayrollCategoryType.Hourly)
            {
                dataRecord.InjectCalculationBasisCategory(container.HourlyGroupPayrollCategory);
            }

            dataRecord.InjectNewExemptionPayrollCategoryRef(container.NewExemptionPayrollCategoryRef);
            dataRecord.InjectSelectedEmployees(container.SelectedEmployees);
            // The container's business rules are converted to UI rules and registered for the
            // record type, so that field-level checks on the screen follow the same rules.
            Context.SetObjectRules(typeof(UIEntitlementPayrollCategory),
                UIRuleConversion.ConvertBusRulesToUIRules(typeof(UIEntitlementPayrollCategory), container.EntitlementPayrollCategoryRules));
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var containerEntity = container as IEntitlementPayrollCategoryContainer;

            // Containers of any other type get only what the base class sets.
            if (ReferenceEquals(containerEntity, null))
                return;

            //Value may be being set either by a child facade or by this method
            if (ReferenceEquals(containerEntity.PayrollCategory, null))
            {
                // Nothing is copied while the record reports that it cannot be saved, so the
                // container keeps a null category.
                if (DataRecord.CanPerformSave)
                {
                    containerEntity.PayrollCategory = DataRecord.BusinessObject;
                    if (DataRecord.AddLinkedEmployees != null)
                    {
                        // ToList copies the pending additions and removals into the container as
                        // separate lists.
                        containerEntity.AddLinkedEmployees = DataRecord.AddLinkedEmployees.ToList();
                    }
                    if (DataRecord.RemoveLinkedEmployees != null)
                    {
                        containerEntity.RemoveLinkedEmployees = DataRecord.RemoveLinkedEmployees.ToList();
                    }

                    if (DataRecord.ExemptListIds != null)
                    {
                        // Only the ticked exemptions are sent, each one as a (PayrollCategoryId,
                        // PayrollCategoryType) pair. For example, with two rows of which one is
                        // selected, the list holds one tuple.
                        containerEntity.ExemptList =
                            DataRecord.ExemptListIds.Where(x => x.Selected).Select(x => new Tuple<int,int>(x.PayrollCategoryId, x.PayrollCategoryType)).ToList();
                    }

                    IUIValidatableLocal uiValidatable = DataRecord as IUIValidatableLocal;
                    // Local validation results are added to the shared results list so that the
                    // caller sees them together with the base class's results.
                    if (uiValidatable != null)
                        results.AddRange(uiValidatable.ValidationResultsLocal());
                }

            }
        }

        public List<KeyValuePair<PayrollLimitBasisPeriod, string>> GetPayrollLimitBasisPeriodList()
        {
            // The entries are returned in the fixed order FinancialYear, Payday, Shift, each with
            // text localised for the current product profile.
            return new List<KeyValuePair<PayrollLimitBasisPeriod, string>>()
            {
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.FinancialYear, PayrollLimitBasisPeriod.FinancialYear.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Payday, PayrollLimitBasisPeriod.Payday.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Shift, PayrollLimitBasisPeriod.Shift.GetLocalisedText(ProductProfile))
            };
        }

        /// <summary>
        /// Caches the payroll settings on first use, so the settings service is called at most once
        /// per controller instance.
        /// </summary>
        private IPayrollSettings payrollSettings;

        public EntitlementDetailValidationCode ValidateLinkedWagesAndExemptPayrollCategories()
        {
            // Any basis other than Hourly needs only linked wage categories. An Hourly basis also
            // needs exemptions, but only when its category is one of the default group hourly
            // categories.
            if (DataRecord.CalculationBasis != (int) EntitlementCalculationBasisPayrollCategoryType.Hourly)
                return (ValidateLinkedWageCategories());

            return IsDefaultGroupHourlyCategory(DataRecord.CalculationBasisCategory.Id) 
                ? ValidateLinkedWageCategoriesAndExemptions() 
                : ValidateLinkedWageCategories();
        }

        private bool IsDefaultGroupHourlyCategory(int id)
        {
            if (ReferenceEquals(payrollSettings, null))
            {
                var payrollSettingsService = Context.CreateService<IPayrollSettingsService>();
                payrollSettings = payrollSettingsService.GetPayrollSettings();
            }

            // The default gross-hours and federal-hours category ids from payroll settings make up
            // the default group hourly set.
            var defaultGroupHourlyCateogyIds = new List<int>()
            {
                payrollSettings.DefaultGrossHoursPayrollCategoryId,
                payrollSettings.DefaultFederalHoursPayrollCategoryId
            };
            return defaultGroupHourlyCateogyIds.Contains(id);
        }

        private EntitlementDetailValidationCode ValidateLinkedWageCategories()
        {
            // The result is LinkedWagesCategoryIdsIsEmpty when no wage category is linked,
            // otherwise ValidationOk.
            return DataRecord.LinkedWagesCategoryIds.IsEmpty()
                ? EntitlementDetailValidationCode.LinkedWagesCategoryIdsIsEmpty
                : EntitlementDetailValidationCode.ValidationOk;
        }

        private EntitlementDetailValidationCode ValidateLinkedWageCategoriesAndExemptions()
        {
            var result = EntitlementDetailValidationCode.ValidationOk;
            bool linkedWagesCategoryIdsIsEmpty = DataRecord.LinkedWagesCategoryIds.IsEmpty();
            // All returns true for an empty list, so an exempt list with no rows counts as nothing
            // selected.
            bool noExemptPayrollCategoriesSelected = DataRecord.ExemptList.All(p => !p.Selected);

            // When both lists are missing, a single combined code is returned rather than the
            // wages-only code. For example, no linked wages and no ticked exemptions gives
            // LinkedWagesCategoryIdsAndExemptPayrollCategoriesBothEmpty.
            if (linkedWagesCategoryIdsIsEmpty && noExemptPayrollCategoriesSelected)
            {
                result = EntitlementDetailValidationCode.LinkedWagesCategoryIdsAndExemptPayrollCategoriesBothEmpty;
            }
            else if (linkedWagesCategoryIdsIsEmpty)
            {
                result = EntitlementDetailValidationCode.LinkedWagesCategoryIdsIsEmpty;
            }
            else if (noExemptPayrollCategoriesSelected)
            {
                result = EntitlementDetailValidationCode.ExemptPayrollCategoriesIsEmpty;
            }
            return result;
        }
    }
}
