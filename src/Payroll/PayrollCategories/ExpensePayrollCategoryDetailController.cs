/*
 * Drives the detail screen for one expense payroll category, loading it or a new one from the
 * context's container object. After a load or create, wages and limit data from the container are
 * injected into the UI record, and the container's business rules are converted into UI rules for
 * that record type. On save, the record's business object, employee link changes and selected
 * exemptions go into the container. After a secondary save, the employee payroll service updates
 * employees' payroll detail lines for the saved category, and the record's link cache is reset.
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
    public class ExpensePayrollCategoryDetailController : VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerRootEntity<IIntExpensePayrollCategoryService, IExpensePayrollCategory, UIExpensePayrollCategory>
    {
        /// <summary>
        /// Filled on first use by EmpPayrollService and reused after that.
        /// </summary>
        private IIntEmployeePayrollDetailsService _empPayrollService;

        public ExpensePayrollCategoryContext Context
        {
            get
            {
                // When the base context is not already an ExpensePayrollCategoryContext, a new
                // wrapper around it is created on every read.
                return base.Context as ExpensePayrollCategoryContext ??
                       new ExpensePayrollCategoryContext(base.Context);
            }
        }

        public override IExpensePayrollCategory GetDataObject()
        {
            // The Id is converted to int, and the container must hold a payroll category,
            // otherwise an entity-not-found error is raised.
            var container = this.Context.GetContainerObject(Convert.ToInt32(this.EntInfo.Id));
            if (container.PayrollCategory == null)
            {
                throw new HuxleyUIException(UIExceptionCode.EntityDoesNotExistException);
            }

            return container.PayrollCategory;
        }

        public override IExpensePayrollCategory GetNewItem()
        {
            return this.Context.GetNewContainerObject().PayrollCategory;
        }

        protected override void OnAfterDataRecordLoaded(UIExpensePayrollCategory dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            // The container is fetched again by the record's Id, then exemption and
            // selected-employee data are injected along with wages and limit data.
            var container = this.Context.GetContainerObject(Convert.ToInt32(this.EntInfo.Id));
            dataRecord.InjectCalculationBasisCategory(container.WagesPayrollCategory);
            dataRecord.InjectLimitPayrollCategory(container.LimitPayrollCategory);
            dataRecord.InjectNewExemptionPayrollCategoryRef(container.NewExemptionPayrollCategoryRef);
            dataRecord.InjectSelectedEmployees(container.SelectedEmployees);
            // The UI rules for UIExpensePayrollCategory are replaced with the container's expense
            // business rules converted for that type.
            Context.SetObjectRules(typeof(UIExpensePayrollCategory), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UIExpensePayrollCategory), container.ExpensePayrollCategoryRules));
        }

        protected override void OnAfterDataRecordCreated(UIExpensePayrollCategory dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            // A new record uses the container fetched without an id and gets only wages and limit
            // data plus the rules, not exemptions or selected employees.
            var container = this.Context.GetContainerObject();

            dataRecord.InjectCalculationBasisCategory(container.WagesPayrollCategory);
            dataRecord.InjectLimitPayrollCategory(container.LimitPayrollCategory);
            Context.SetObjectRules(typeof(UIExpensePayrollCategory), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UIExpensePayrollCategory), container.ExpensePayrollCategoryRules));
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            var expenseContainer = container as IExpensePayrollCategoryContainer;
            if (expenseContainer == null)
            {
                return;
            }
            // As with the other guards, an already set category or a record that cannot be saved
            // leaves the container untouched.
            if (expenseContainer.PayrollCategory != null)
            {
                return;
            }
            if (!DataRecord.CanPerformSave)
            {
                return;
            }
            expenseContainer.PayrollCategory = this.DataRecord.BusinessObject;
            if (DataRecord.AddLinkedEmployees != null)
                expenseContainer.AddLinkedEmployees = DataRecord.AddLinkedEmployees.ToList();
            if (DataRecord.RemoveLinkedEmployees != null)
                expenseContainer.RemoveLinkedEmployees = DataRecord.RemoveLinkedEmployees.ToList();
            // Only entries marked Selected are kept, each turned into a pair of category id and
            // category type; three entries with one selected give a one-item ExemptList.
            if (DataRecord.ExemptListIds != null)
                expenseContainer.ExemptList = (from x in DataRecord.ExemptListIds where x.Selected select x).Select(x => new Tuple<int, int>(x.PayrollCategoryId, x.PayrollCategoryType)).ToList();
            var validatableObject = DataRecord as IUIValidatableLocal;
            if (validatableObject != null)
                results.AddRange(validatableObject.ValidationResultsLocal());
        }

        /// <summary>
        /// Expense calculation offers Day, Week and Fortnight; the limit list below uses Week,
        /// Fortnight and Annual with text from DeductionCalculationBasisPeriod members.
        /// </summary>
        public List<KeyValuePair<ExpenseCalculationBasisPeriod, string>> GetCalcBasisPeriod()
        {
            return new List<KeyValuePair<ExpenseCalculationBasisPeriod, string>>
            {
                new KeyValuePair<ExpenseCalculationBasisPeriod, string>(ExpenseCalculationBasisPeriod.Day, ExpenseCalculationBasisPeriod.Day.GetLocalisedText(ProductProfile)),
                new KeyValuePair<ExpenseCalculationBasisPeriod, string>(ExpenseCalculationBasisPeriod.Week, ExpenseCalculationBasisPeriod.Week.GetLocalisedText(ProductProfile)),
                new KeyValuePair<ExpenseCalculationBasisPeriod, string>(ExpenseCalculationBasisPeriod.Fortnight, ExpenseCalculationBasisPeriod.Fortnight.GetLocalisedText(ProductProfile))
            };
        }

        public List<KeyValuePair<PayrollLimitBasisPeriod, string>> GetLimitPeriod()
        {
            return new List<KeyValuePair<PayrollLimitBasisPeriod, string>>
            {
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Week, DeductionCalculationBasisPeriod.Week.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Fortnight, DeductionCalculationBasisPeriod.Fortnight.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayrollLimitBasisPeriod, string>(PayrollLimitBasisPeriod.Annual, DeductionCalculationBasisPeriod.Annual.GetLocalisedText(ProductProfile))
            };
        }


        /// <summary>
        /// Get an instance of the Employee service
        /// </summary>
        private IIntEmployeePayrollDetailsService EmpPayrollService
        {
            get
            {
                // Created through the context on first access and cached in the field.
                if (_empPayrollService == null)
                {
                    this._empPayrollService = this.Context.CreateService<IIntEmployeePayrollDetailsService>(false);
                }
                return this._empPayrollService;
            }
        }

        protected override void OnSecondarySaveInitiated(IUIObject savedObject)
        {
            base.OnSecondarySaveInitiated(savedObject);
            // savedObject must be a UIExpensePayrollCategory; any other type makes the as-cast
            // yield null and reading Id throw.
            var savedItemId = (savedObject as UIExpensePayrollCategory).Id;

            // Employee lines are updated only when both the add and remove lists exist, using an
            // expense category reference built from the saved Id.
            if (DataRecord.RemoveLinkedEmployees != null && DataRecord.AddLinkedEmployees != null)
            {
                var payrollCategoryRef = EmpPayrollService.GetNewBasicPayrollCategoryRefVO(savedItemId, PayrollCategoryType.Expense);
                EmpPayrollService.UpdateEmployeesWithPayrollDetailLine(payrollCategoryRef, DataRecord.RemoveLinkedEmployees.ToList(), DataRecord.AddLinkedEmployees.ToList());
            }
            // The linked-employee cache is reset whether or not the update ran.
            DataRecord.ResetLinkedEmployeesCache();
        }
    }
}
