/*
 * Presents one state's payroll tax settings. The state is read-only. The registration details,
 * rate, thresholds, deduction reductions and extra amounts write through to the settings and raise
 * change notices. The list of taxable categories is built in one of two ways: from the allowable
 * categories plus the ids the settings store, or by copying another state's list. It stays null
 * until one of those two methods runs.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>One state's payroll tax settings on the state payroll tax screen, with the payroll categories it can count as taxable.</summary>
    public class UIStatePayrollTax : UIEntity<IStatePayrollTax>
    {
        public UIStatePayrollTax()
        {
        }

        public UIStatePayrollTax(IStatePayrollTax statePayrollTax) : base(statePayrollTax)
        {
        }

        /// <summary>
        /// Read-only, because the state determines which settings these are.
        /// </summary>
        public StateAndTerritory State => BusinessObject.State;

        public string RegistrationNumber
        {
            get { return BusinessObject.RegistrationNumber; }
            set
            {
                BusinessObject.RegistrationNumber = value;
                OnPropertyChanged(nameof(RegistrationNumber));
            }
        }

        public string GroupNumber
        {
            get { return BusinessObject.GroupNumber; }
            set
            {
                BusinessObject.GroupNumber = value;
                OnPropertyChanged(nameof(GroupNumber));
            }
        }

        /// <summary>
        /// This value and the amounts below are stored as given; no range or sign is checked here.
        /// </summary>
        public decimal PayrollTaxRatePercentage
        {
            get { return BusinessObject.PayrollTaxRatePercentage; }
            set
            {
                BusinessObject.PayrollTaxRatePercentage = value;
                OnPropertyChanged(nameof(PayrollTaxRatePercentage));
            }
        }

        public decimal TaxableWagesExceedAmount
        {
            get { return BusinessObject.TaxableWagesExceedAmount; }
            set
            {
                BusinessObject.TaxableWagesExceedAmount = value;
                OnPropertyChanged(nameof(TaxableWagesExceedAmount));
            }
        }

        public decimal TaxableWagesExceptionAmount
        {
            get { return BusinessObject.TaxableWagesExceptionAmount; }
            set
            {
                BusinessObject.TaxableWagesExceptionAmount = value;
                OnPropertyChanged(nameof(TaxableWagesExceptionAmount));
            }
        }

        public decimal DeductionReducedByAmount
        {
            get { return BusinessObject.DeductionReducedByAmount; }
            set
            {
                BusinessObject.DeductionReducedByAmount = value;
                OnPropertyChanged(nameof(DeductionReducedByAmount));
            }
        }

        public decimal DeductionReducedForEveryAmount
        {
            get { return BusinessObject.DeductionReducedForEveryAmount; }
            set
            {
                BusinessObject.DeductionReducedForEveryAmount = value;
                OnPropertyChanged(nameof(DeductionReducedForEveryAmount));
            }
        }

        public decimal ContractorsPayments
        {
            get { return BusinessObject.ContractorsPayments; }
            set
            {
                BusinessObject.ContractorsPayments = value;
                OnPropertyChanged(nameof(ContractorsPayments));
            }
        }

        public decimal FringeBenefits
        {
            get { return BusinessObject.FringeBenefits; }
            set
            {
                BusinessObject.FringeBenefits = value;
                OnPropertyChanged(nameof(FringeBenefits));
            }
        }

        public decimal OtherFees
        {
            get { return BusinessObject.OtherFees; }
            set
            {
                BusinessObject.OtherFees = value;
                OnPropertyChanged(nameof(OtherFees));
            }
        }

        /// <summary>
        /// Built by the two methods below and replaced whole each time. Ticking an item changes
        /// only its wrapper, not TaxablePayrollCategoryIds on the settings.
        /// </summary>
        public List<UITaxablePayrollCategory> TaxablePayrollCategories { get; private set; }

        /// <summary>
        /// False until ConstructTaxablePayrollCategories has run, or SetTaxablePayrollCategories
        /// has run with a non-null list.
        /// </summary>
        public bool IsTaxablePayrollCategoryGenerated => TaxablePayrollCategories != null;

        /// <summary>Lists the categories that can be taxable, ticking those this state counts and the category just made, if any.</summary>
        public void ConstructTaxablePayrollCategories(IEnumerable<TaxablePayrollCategoryContainer> allowable, TaxablePayrollCategoryContainer newPayrollCategory)
        {
            // An item is ticked if the settings already list its id or it is the new category.
            // With a null new category the id is compared with null and never matches. For
            // example, stored ids 3 and 7, new category 9 and allowable categories 3, 5 and 9 give
            // 3 and 9 ticked and 5 unticked. A null allowable list throws.
            TaxablePayrollCategories = allowable.Select(c => new UITaxablePayrollCategory
            {
                PayrollCategoryId = c.PayrollCategoryId,
                PayrollCategoryType = c.PayrollCategoryType,
                Name = c.Name,
                Selected = BusinessObject.TaxablePayrollCategoryIds.Contains(c.PayrollCategoryId) || c.PayrollCategoryId == newPayrollCategory?.PayrollCategoryId
            }).ToList();
            // Raised after the list is replaced, so bound views rebind to the new list.
            OnPropertyChanged(nameof(TaxablePayrollCategories));
        }

        /// <summary>Takes the categories and their ticks from another state's list.</summary>
        public void SetTaxablePayrollCategories(IEnumerable<UITaxablePayrollCategory> categories)
        {
            // A null list leaves the present list and IsTaxablePayrollCategoryGenerated as they
            // were, and raises no change notice.
            if (categories == null)
            {
                return;
            }
            // New items are created rather than reusing the given ones, so ticking an item here
            // does not tick it in the other state's list.
            TaxablePayrollCategories = categories.Select(c => new UITaxablePayrollCategory
            {
                PayrollCategoryId = c.PayrollCategoryId,
                PayrollCategoryType = c.PayrollCategoryType,
                Name = c.Name,
                Selected = c.Selected
            }).ToList();
            OnPropertyChanged(nameof(TaxablePayrollCategories));
        }
    }
}
