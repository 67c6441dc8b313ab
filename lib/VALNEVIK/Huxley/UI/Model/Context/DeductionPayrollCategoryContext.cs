/*
 * Serves the deduction payroll category screen. Each load builds a container of choice lists from
 * the stored payroll categories, puts a stored, new or no deduction on it, and keeps it as the
 * last container handed out. Saving works apart from that kept container. The screen fills a fresh
 * container through SetContainerContents, and errors throw. Listeners to ProcessValidationMessages
 * can refuse warnings. Only after that is the category inserted or updated and the employee links
 * changed. ResetContainer drops the kept container, so the next parameterless get rebuilds the
 * choices with no deduction on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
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
    /// The deduction category screen's session: gives the category with the wages and exemption
    /// choices, and saves the category with its linked employees in one process.
    /// </summary>
    public class DeductionPayrollCategoryContext : UIContext, IUIContainerProcessContext
    {
        /// <summary>
        /// The last container handed out by a get. It is null until one is built or after
        /// ResetContainer, and ProcessContainerObject never reads it.
        /// </summary>
        private DeductionPayrollCategoryContainer _container;

        public DeductionPayrollCategoryContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>The stored deduction of that id (none when it is not a stored deduction) with the screen's choices.</summary>
        public IDeductionPayrollCategoryContainer GetContainerObject(int id)
        {
            // The choices are rebuilt on every load by id, so the lists follow the categories
            // stored now, and this container replaces the kept one.
            _container = Choices();
            _container.DeductionPayrollCategory = CreateService<IIntDeductionPayrollCategoryService>(false).GetItemById(id);
            return _container;
        }

        /// <summary>The container given last, or the choices alone.</summary>
        public IDeductionPayrollCategoryContainer GetContainerObject()
        {
            // Choices are built only when nothing is kept. Repeated calls therefore answer the
            // same instance with whatever deduction the last load put on it.
            return _container ?? (_container = Choices());
        }

        public IDeductionPayrollCategoryContainer GetNewContainerObject()
        {
            _container = Choices();
            // Like a load by id, this replaces the kept container, here with a new deduction from
            // the service.
            _container.DeductionPayrollCategory = CreateService<IIntDeductionPayrollCategoryService>(false).GetNewItem();
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>Has the screen fill a container, stops at errors, then saves the deduction and links its employees.</summary>
        public SaveResult ProcessContainerObject()
        {
            // A fresh container, not _container. The SetContainerContents listeners fill it from
            // the screen; with no listener it stays empty, and the save ends at the null category
            // check.
            var container = new DeductionPayrollCategoryContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Any error stops the save with an exception that carries only the errors. Warnings
            // alone go on to the next step.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                // Proceed starts true, so warnings go on to the save when there is no listener or
                // when the listeners leave it as it is.
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var category = container.DeductionPayrollCategory;
            if (category == null)
            {
                // Nothing to save. This is reported as a failure without touching the file.
                return new SaveResult { SaveSuccess = false };
            }
            var service = CreateService<IIntDeductionPayrollCategoryService>();
            // The category that insert or update answers replaces the screen's one. Its Id is what
            // the employee links use, so a new category has its id before the links are written.
            category = category.IsNew ? service.InsertItem(category) : service.UpdateItem(category);
            var employees = CreateService<IIntEmployeePayrollDetailsService>();
            // A null remove or add list becomes empty, which means no change for that side. The
            // employees are linked to a reference of this category as a deduction.
            employees.UpdateEmployeesWithPayrollDetailLine(employees.GetNewBasicPayrollCategoryRefVO(category.Id, PayrollCategoryType.Deduction),
                container.RemoveLinkedEmployees ?? new List<int>(), container.AddLinkedEmployees ?? new List<int>());
            // Success is raised only after both the category and the employee links are written.
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = category };
        }

        private DeductionPayrollCategoryContainer Choices()
        {
            // Every payroll category, each passed through Database.Copy, is split by type below.
            var categories = Database.FindAll<PayrollCategory>().Select(Database.Copy).ToList();
            var wages = categories.Where(c => c.Type == PayrollCategoryType.Wages).Cast<IPayrollCategory>().ToList();
            var groups = categories.Where(c => c.Type == PayrollCategoryType.AccountingTotal).Cast<IPayrollCategory>().ToList();
            // The same wages list instance serves the wages, limit and allowable exemption
            // choices, and the accounting totals list serves both group choices. A change to one
            // of these lists therefore shows in all that share it. A new exemption reference
            // starts as a wages reference.
            return new DeductionPayrollCategoryContainer
            {
                WagesPayrollCategory = wages,
                WagesGroupPayrollCategory = groups,
                LimitPayrollCategory = wages,
                LimitGroupPayrollCategory = groups,
                NewDeductionExemptPayrollCategoryRef = new BasicPayrollCategoryRef { PayrollCategoryType = PayrollCategoryType.Wages },
                AllAllowableExemptions = wages,
            };
        }
    }
}
