using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>How a pay is split across up to three bank accounts, by allocation number; the last account in use takes what is left.</summary>
    public class UIEmployeePaymentTemplateAllocations : UIObject<IDictionary<int, IEmployeePaymentTemplateAllocation>>
    {
        private int _numberOfAllocationAccounts;
        private readonly Dictionary<int, UIEmployeePaymentTemplateAllocation> _allocations = new Dictionary<int, UIEmployeePaymentTemplateAllocation>();

        public UIEmployeePaymentTemplateAllocations()
        {
        }

        public UIEmployeePaymentTemplateAllocations(IDictionary<int, IEmployeePaymentTemplateAllocation> allocations) : base(allocations)
        {
        }

        public UIEmployeePaymentTemplateAllocation PaymentAllocation1 => Allocation(1);

        public UIEmployeePaymentTemplateAllocation PaymentAllocation2 => Allocation(2);

        public UIEmployeePaymentTemplateAllocation PaymentAllocation3 => Allocation(3);

        public int NumberOfAllocationAccounts
        {
            get { return _numberOfAllocationAccounts; }
            set { _numberOfAllocationAccounts = value; OnPropertyChanged(nameof(NumberOfAllocationAccounts)); }
        }

        /// <summary>The percentages of the accounts before the last one in use cannot add up to more than all of the pay.</summary>
        public IEnumerable<IUIValidationResult> ValidateTotalPercentage(bool isSaving)
        {
            var total = Enumerable.Range(1, NumberOfAllocationAccounts).Take(NumberOfAllocationAccounts - 1).Select(Allocation).Where(a => a.AllocationType == AllocationType.Percentage).Sum(a => a.AllocationAmount);
            if (total > 100)
            {
                yield return new UIValidationResult(this, nameof(NumberOfAllocationAccounts), Severity.Error, Languages.BankingDetails_TotalPercentageOver);
            }
        }

        /// <summary>The lookup row of the given id as its UI model; null when there is none.</summary>
        public TUIModel BuildLookup<TUIModel, TLookup>(int id)
            where TUIModel : UIObject<TLookup>
            where TLookup : class, ILookupKey
        {
            TLookup lookup;
            return Context != null && Context.TryGetLookupObject(id, out lookup) ? BuildUIObject<TLookup, TUIModel>(lookup) : null;
        }

        private UIEmployeePaymentTemplateAllocation Allocation(int key)
        {
            if (!_allocations.TryGetValue(key, out var allocation))
            {
                allocation = BuildUIObject<IEmployeePaymentTemplateAllocation, UIEmployeePaymentTemplateAllocation>(BusinessObject[key]);
                allocation.UIPropertyChanged += ForwardUIPropertyChanged;
                _allocations.Add(key, allocation);
            }
            return allocation;
        }
    }
}
