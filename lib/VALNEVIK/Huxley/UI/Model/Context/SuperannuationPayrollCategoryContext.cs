/*
 * Builds containers for the three kinds of superannuation payroll category, each holding one
 * category from its service, either by id or blank, along with the ids of employees whose payroll
 * details include it. Saving runs through events: SetContainerContents has the screen fill a fresh
 * container, errors throw, and warnings go to ProcessValidationMessages, which may cancel. The
 * category is then inserted or updated by the service for its type. Its saved id then drives
 * adding and removing it on employees' payroll details, and ProcessContainerSuccess reports the
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;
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
    /// The superannuation category screen's session: gives an employer, after-tax or salary sacrifice
    /// category with the employees paid by it, and saves it with its linked employees in one process.
    /// </summary>
    public class SuperannuationPayrollCategoryContext : UIContext, IUIContainerProcessContext
    {
        public SuperannuationPayrollCategoryContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public ISuperannuationPayrollCategoryContainer GetByIdSuperannuationExpenseServiceContainerObject(int id) =>
            Container(CreateService<IIntSuperannuationExpensePayrollCategoryService>(false).GetItemById(id));

        public ISuperannuationPayrollCategoryContainer GetByIdSuperannuationDeductionAfterTaxServiceContainerObject(int id) =>
            Container(CreateService<IIntSuperannuationDeductionAfterTaxPayrollCategoryService>(false).GetItemById(id));

        public ISuperannuationPayrollCategoryContainer GetByIdSuperannuationDeductionBeforeTaxServiceContainerObject(int id) =>
            Container(CreateService<IIntSuperannuationDeductionBeforeTaxPayrollCategoryService>(false).GetItemById(id));

        public ISuperannuationPayrollCategoryContainer GetNewSuperannuationExpenseServiceContainerObject() =>
            Container(CreateService<IIntSuperannuationExpensePayrollCategoryService>(false).GetNewItem());

        public ISuperannuationPayrollCategoryContainer GetNewSuperannuationDeductionAfterTaxServiceContainerObject() =>
            Container(CreateService<IIntSuperannuationDeductionAfterTaxPayrollCategoryService>(false).GetNewItem());

        public ISuperannuationPayrollCategoryContainer GetNewSuperannuationDeductionBeforeTaxServiceContainerObject() =>
            Container(CreateService<IIntSuperannuationDeductionBeforeTaxPayrollCategoryService>(false).GetNewItem());

        /// <summary>Each container is made afresh from the file, so none is kept to reset.</summary>
        public void ResetContainer()
        {
        }

        /// <summary>Has the screen fill a container, stops at errors, then saves the category by its kind and links its employees.</summary>
        public SaveResult ProcessContainerObject()
        {
            // The container starts empty and is filled only by SetContainerContents handlers; with
            // no handler the category stays null and the save returns unsuccessful below.
            var container = new SuperannuationPayrollCategoryContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Any error stops the save before anything is written, and only the errors travel with
            // the exception.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so warnings with no handler, or a handler that leaves it
                // alone, let the save go on; a handler setting it false cancels without writing.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var category = container.SuperannuationPayrollCategory;
            if (category == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // The type picks the service. Anything that is neither an after-tax nor a before-tax
            // deduction is cast to an expense category, so a category of another interface would
            // fail at the cast.
            switch (category.Type)
            {
                case PayrollCategoryType.SuperannuationDeductionAfterTax:
                    category = Save(CreateService<IIntSuperannuationDeductionAfterTaxPayrollCategoryService>(), (ISuperannuationDeductionAfterTaxPayrollCategory)category);
                    break;
                case PayrollCategoryType.SuperannuationDeductionBeforeTax:
                    category = Save(CreateService<IIntSuperannuationDeductionBeforeTaxPayrollCategoryService>(), (ISuperannuationDeductionBeforeTaxPayrollCategory)category);
                    break;
                default:
                    category = Save(CreateService<IIntSuperannuationExpensePayrollCategoryService>(), (ISuperannuationExpensePayrollCategory)category);
                    break;
            }
            var employees = CreateService<IIntEmployeePayrollDetailsService>();
            // The saved category's id and type are used, so a new category links by the id the
            // insert gave it. A null add or remove list counts as no change.
            employees.UpdateEmployeesWithPayrollDetailLine(employees.GetNewBasicPayrollCategoryRefVO(category.Id, category.Type),
                container.RemoveLinkedEmployees ?? new List<int>(), container.AddLinkedEmployees ?? new List<int>());
            // Success is raised only after both the category and the employee links are written.
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = category };
        }

        private static T Save<T>(IBusinessObjectService<T> service, T category) where T : class, ISuperannuationPayrollCategory
        {
            // IsNew picks insert or update, and the service's returned object replaces the one
            // passed in.
            return category.IsNew ? service.InsertItem(category) : service.UpdateItem(category);
        }

        private ISuperannuationPayrollCategoryContainer Container(ISuperannuationPayrollCategory category)
        {
            // A null or unsaved category has id 0, and the id != 0 test then matches no employee,
            // so a new category starts with no linked employees.
            var id = category?.Id ?? 0;
            return new SuperannuationPayrollCategoryContainer
            {
                SuperannuationPayrollCategory = category,
                SelectedLinkedEmployees = Database.Table<EmployeePayrollDetails>().Where(d => id != 0 && d.PayrollCategoryIds.Contains(id)).Select(d => d.EmployeeId).ToList(),
            };
        }
    }
}
