/*
 * Serves the leave category screen by loading a category together with the lists it offers and
 * keeping the last loaded container in a field. Choices reads those lists from the database, and
 * the GetContainerObject overloads attach a stored or new category to them. ProcessContainerObject
 * works on a fresh container instead: it raises SetContainerContents so the screen can fill it,
 * throws on errors, and lets ProcessValidationMessages cancel on any other result. It then inserts
 * or updates the category and relinks employees. ProcessContainerSuccess is raised only after both
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The leave category screen's session: gives the category with the wages choices,
    /// its rules and the employees paid by it, and saves the category with its exemptions and
    /// linked employees in one process.
    /// </summary>
    public class EntitlementPayrollCategoryContext : UIContext, IUIContainerProcessContext
    {
        /// <summary>
        /// The container last handed to the screen. The parameterless GetContainerObject reuses it
        /// until ResetContainer sets it back to null.
        /// </summary>
        private EntitlementPayrollCategoryContainer _container;

        public EntitlementPayrollCategoryContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public IEntitlementPayrollCategoryContainer GetContainerObject(int id)
        {
            // The choice lists are rebuilt on every load and replace any kept container. The id
            // also selects the employees already linked to this category.
            _container = Choices(id);
            _container.PayrollCategory = CreateService<IIntEntitlementPayrollCategoryService>(false).GetItemById(id);
            return _container;
        }

        public IEntitlementPayrollCategoryContainer GetContainerObject()
        {
            // When nothing has been loaded yet, this builds the choices with id 0, so no employees
            // are selected and no PayrollCategory is set.
            return _container ?? (_container = Choices(0));
        }

        public IEntitlementPayrollCategoryContainer GetNewContainerObject()
        {
            // Id 0 is used because a new category cannot have linked employees yet.
            _container = Choices(0);
            _container.PayrollCategory = CreateService<IIntEntitlementPayrollCategoryService>(false).GetNewItem();
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>Has the screen fill a container, stops at errors, then saves the leave category with its exemptions and links its employees.</summary>
        public SaveResult ProcessContainerObject()
        {
            // Saving ignores _container. Only what the SetContainerContents handlers write into
            // this fresh container is saved.
            var container = new EntitlementPayrollCategoryContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Any result of error severity stops the save, and only the errors are thrown.
            // Warnings and other results are passed on below.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts as true, so the save goes on when no handler is subscribed or the
                // handler leaves it unchanged.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var category = container.PayrollCategory;
            // A container with no category fails quietly: nothing is written and no success event
            // is raised.
            if (category == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // A null ExemptList keeps the category's current exempt ids, while an empty list
            // clears them. Item1 of each entry is taken as the id, so entries whose Item1 values
            // are 5 and 9 give [5, 9].
            if (container.ExemptList != null)
            {
                category.ExemptPayrollCategoryIds = container.ExemptList.Select(e => e.Item1).ToList();
            }
            var service = CreateService<IIntEntitlementPayrollCategoryService>();
            // The item returned by insert or update replaces the local reference, so the employee
            // links below use the saved category's Id.
            category = category.IsNew ? service.InsertItem(category) : service.UpdateItem(category);
            var employees = CreateService<IIntEmployeePayrollDetailsService>();
            // This must run after the save because the reference needs the category's Id. A null
            // remove or add list becomes empty, so only the other list is applied.
            employees.UpdateEmployeesWithPayrollDetailLine(employees.GetNewBasicPayrollCategoryRefVO(category.Id, PayrollCategoryType.Entitlements),
                container.RemoveLinkedEmployees ?? new List<int>(), container.AddLinkedEmployees ?? new List<int>());
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = category };
        }

        private EntitlementPayrollCategoryContainer Choices(int id)
        {
            // All payroll categories are read once, each passed through Database.Copy, and then
            // split by type below.
            var categories = Database.FindAll<PayrollCategory>().Select(Database.Copy).ToList();
            // Only hourly wage categories are offered as new exemptions.
            var hourly = categories.Where(c => c.Type == PayrollCategoryType.Wages && c.WageType == WagePayrollCategoryType.Hourly).Cast<IPayrollCategory>().ToList();
            // In SelectedEmployees, an id of 0 makes the predicate false for every row, which
            // gives an empty list.
            return new EntitlementPayrollCategoryContainer
            {
                WagesPayrollCategory = categories.Where(c => c.Type == PayrollCategoryType.Wages).Cast<IPayrollCategory>().ToList(),
                HourlyGroupPayrollCategory = categories.Where(c => c.Type == PayrollCategoryType.HourlyAccountingTotal).Cast<IPayrollCategory>().ToList(),
                NewExemptionPayrollCategoryRef = hourly,
                SelectedEmployees = Database.Table<EmployeePayrollDetails>().Where(d => id != 0 && d.PayrollCategoryIds.Contains(id)).Select(d => d.EmployeeId).ToList(),
                EntitlementPayrollCategoryRules = CreateService<IIntEntitlementPayrollCategoryService>(false).GetValidationRules(),
            };
        }
    }
}
