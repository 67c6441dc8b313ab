/*
 * Holds the state payroll taxes: the active one, the full list and a new one being added. It also
 * holds the taxable payroll categories that are allowed and those selected for each tax.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class StatePayrollTaxContainer : IStatePayrollTaxContainer
    {
        public IStatePayrollTax ActiveStatePayrollTax { get; set; }
        public IEnumerable<IStatePayrollTax> StatePayrollTaxes { get; set; }
        /// <summary>
        /// Maps an int key to the categories selected for it. It is null until assigned.
        /// </summary>
        public Dictionary<int, IEnumerable<TaxablePayrollCategoryContainer>> StateSelectedPayrollCategories { get; set; }
        public IStatePayrollTax NewStatePayrollTax { get; set; }
        public IEnumerable<TaxablePayrollCategoryContainer> AllowableTaxablePayrollCategories { get; set; }
        public TaxablePayrollCategoryContainer NewPayrollCategoryRef { get; set; }
    }
}
