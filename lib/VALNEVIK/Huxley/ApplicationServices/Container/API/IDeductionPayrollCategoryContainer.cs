using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A deduction category with the categories its screen offers (wages to take a percentage of,
    /// categories it may be exempt from) and the employees to link to it or unlink, saved together.
    /// </summary>
    public interface IDeductionPayrollCategoryContainer : IObjectContainer
    {
        IDeductionPayrollCategory DeductionPayrollCategory { get; set; }
        IEnumerable<IPayrollCategory> WagesPayrollCategory { get; }
        IEnumerable<IPayrollCategory> WagesGroupPayrollCategory { get; }
        IEnumerable<IPayrollCategory> LimitPayrollCategory { get; }
        IEnumerable<IPayrollCategory> LimitGroupPayrollCategory { get; }
        IBasicPayrollCategoryRef NewDeductionExemptPayrollCategoryRef { get; }
        IEnumerable<IPayrollCategory> AllAllowableExemptions { get; }
        List<int> AddLinkedEmployees { get; set; }
        List<int> RemoveLinkedEmployees { get; set; }
    }
}
