/*
 * Loads every stored state payroll tax record, a blank new one, and the wages, employer
 * superannuation and after-tax superannuation categories that may be ticked as taxable into one
 * container kept as the context's Container. GetStatePayrollTaxContainer rebuilds that container
 * from the file but keeps the state the screen had active. Saving walks the stored records, copies
 * each state's ticked category ids onto it, then inserts or updates it.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The state payroll tax screen's session: the stored states' settings with the wages and
    /// superannuation categories they can count as taxable; saving stores every state with its ticks.
    /// </summary>
    public class StatePayrollTaxContext : ContainerProcessContext<IStatePayrollTaxContainer>
    {
        public StatePayrollTaxContext(IUIContext session) : base(session)
        {
            Container = ReadContainer();
        }

        public IStatePayrollTaxContainer GetStatePayrollTaxContainer()
        {
            // Rebuilding replaces Container, so the active state is read before the rebuild and
            // put back after it; the ?. lets this run with no container, giving no active state.
            var active = Container?.ActiveStatePayrollTax;
            Container = ReadContainer();
            Container.ActiveStatePayrollTax = active;
            return Container;
        }

        private IStatePayrollTaxContainer ReadContainer()
        {
            var service = CreateService<IIntStatePayrollTaxService>();
            return new StatePayrollTaxContainer
            {
                StatePayrollTaxes = service.GetAllItems().ToList(),
                NewStatePayrollTax = service.GetNewItem(),
                AllowableTaxablePayrollCategories = Categories<Data.WagesPayrollCategory>(StatePayrollTaxPayrollCategoryType.WagesPayrollCategory)
                    .Concat(Categories<Data.SuperannuationExpensePayrollCategory>(StatePayrollTaxPayrollCategoryType.SuperExpensePayrollCategory))
                    .Concat(Categories<Data.SuperannuationDeductionAfterTaxPayrollCategory>(StatePayrollTaxPayrollCategoryType.SuperDeductionAfterTaxPayrollCategory))
                    .ToList()
            };
        }

        /// <summary>
        /// Each kind is sorted by name on its own, and the three lists are joined rather than
        /// sorted together, so the screen shows wages, then employer super, then after-tax super.
        /// </summary>
        private IEnumerable<TaxablePayrollCategoryContainer> Categories<T>(StatePayrollTaxPayrollCategoryType type) where T : Data.PayrollCategory
        {
            return Database.Table<T>().OrderBy(c => c.Name)
                .Select(c => new TaxablePayrollCategoryContainer { PayrollCategoryId = c.Id, PayrollCategoryType = type, Name = c.Name });
        }

        protected override object SaveContainer(IStatePayrollTaxContainer container)
        {
            var service = CreateService<IIntStatePayrollTaxService>();
            foreach (var tax in container.StatePayrollTaxes)
            {
                IEnumerable<TaxablePayrollCategoryContainer> selected;
                // Ticks are keyed by the state's integer value. A state with no entry keeps the
                // category ids it already had, while an entry with nothing ticked clears them.
                if (container.StateSelectedPayrollCategories.TryGetValue((int)tax.State, out selected))
                {
                    tax.TaxablePayrollCategoryIds = selected.Select(c => c.PayrollCategoryId).ToList();
                }
                // IsNew picks insert or update for each record, so new and stored states save in
                // the same pass.
                if (tax.IsNew)
                {
                    service.InsertItem(tax);
                }
                else
                {
                    service.UpdateItem(tax);
                }
            }
            // The save's result is the active state, not the container.
            return container.ActiveStatePayrollTax;
        }
    }
}
