using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A leave category with its screen's choices (wages categories, hours groups, categories it may be
    /// exempt from), rules and linked employees, and what the screen changed, saved together.
    /// </summary>
    public interface IEntitlementPayrollCategoryContainer : IObjectContainer
    {
        IEntitlementPayrollCategory PayrollCategory { get; set; }
        IEnumerable<IPayrollCategory> WagesPayrollCategory { get; }
        IEnumerable<IPayrollCategory> HourlyGroupPayrollCategory { get; }
        IEnumerable<IPayrollCategory> NewExemptionPayrollCategoryRef { get; }
        List<int> SelectedEmployees { get; }
        IEnumerable<IBusinessRuleDescriptor> EntitlementPayrollCategoryRules { get; }
        List<int> AddLinkedEmployees { get; set; }
        List<int> RemoveLinkedEmployees { get; set; }
        List<Tuple<int, int>> ExemptList { get; set; }
    }
}
