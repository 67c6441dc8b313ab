using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Every state's payroll tax settings, saved as one, with the taxable categories ticked for each state (keyed by the state's number).</summary>
    public interface IStatePayrollTaxContainer : IObjectContainer
    {
        IStatePayrollTax ActiveStatePayrollTax { get; set; }
        IEnumerable<IStatePayrollTax> StatePayrollTaxes { get; set; }
        Dictionary<int, IEnumerable<TaxablePayrollCategoryContainer>> StateSelectedPayrollCategories { get; set; }
        IStatePayrollTax NewStatePayrollTax { get; }
        IEnumerable<TaxablePayrollCategoryContainer> AllowableTaxablePayrollCategories { get; }
        TaxablePayrollCategoryContainer NewPayrollCategoryRef { get; }
    }
}
