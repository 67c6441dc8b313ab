using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// An employer expense category with its screen's choices, rules and linked employees, and what
    /// the screen changed (exemptions as category id and kind, employees to link or unlink), saved together.
    /// </summary>
    public interface IExpensePayrollCategoryContainer : IObjectContainer
    {
        IExpensePayrollCategory PayrollCategory { get; set; }
        IEnumerable<IPayrollCategory> WagesPayrollCategory { get; }
        IEnumerable<IPayrollCategory> LimitPayrollCategory { get; }
        IBasicPayrollCategoryRef NewExemptionPayrollCategoryRef { get; }
        List<int> SelectedEmployees { get; }
        IEnumerable<IBusinessRuleDescriptor> ExpensePayrollCategoryRules { get; }
        List<int> AddLinkedEmployees { get; set; }
        List<int> RemoveLinkedEmployees { get; set; }
        List<Tuple<int, int>> ExemptList { get; set; }
    }
}
