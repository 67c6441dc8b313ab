using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// Holds an expense payroll category with the wages and limit categories, one new exemption
    /// reference, selected employees, rules, link changes and an exemption list.
    /// </summary>
    public class ExpensePayrollCategoryContainer : IExpensePayrollCategoryContainer
    {
        public IExpensePayrollCategory PayrollCategory { get; set; }
        public IEnumerable<IPayrollCategory> WagesPayrollCategory { get; set; } = new List<IPayrollCategory>();
        public IEnumerable<IPayrollCategory> LimitPayrollCategory { get; set; } = new List<IPayrollCategory>();
        /// <summary>
        /// A single reference, unlike the collection of the same name in the entitlement container.
        /// </summary>
        public IBasicPayrollCategoryRef NewExemptionPayrollCategoryRef { get; set; }
        public List<int> SelectedEmployees { get; set; } = new List<int>();
        public IEnumerable<IBusinessRuleDescriptor> ExpensePayrollCategoryRules { get; set; } = new List<IBusinessRuleDescriptor>();
        /// <summary>
        /// The link lists and ExemptList start null, so check them before use.
        /// </summary>
        public List<int> AddLinkedEmployees { get; set; }
        public List<int> RemoveLinkedEmployees { get; set; }
        public List<Tuple<int, int>> ExemptList { get; set; }
    }
}
