using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    /// <summary>The three parts a pay can be split into across bank accounts; the split is its own record.</summary>
    public class UIEmployeePaymentEventAllocations : UIObject<IUIEmployeePaymentEventAllocations>, IUIEmployeePaymentEventAllocations
    {
        public UIEmployeePaymentEventAllocations()
        {
            BusinessObject = this;
        }

        public UIEmployeePaymentEventAllocation PaymentAllocation1 { get; set; } = new UIEmployeePaymentEventAllocation();
        public UIEmployeePaymentEventAllocation PaymentAllocation2 { get; set; } = new UIEmployeePaymentEventAllocation();
        public UIEmployeePaymentEventAllocation PaymentAllocation3 { get; set; } = new UIEmployeePaymentEventAllocation();

        /// <summary>The percentages of the parts in use may not come to more than the whole pay.</summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            var parts = new[] { PaymentAllocation1, PaymentAllocation2, PaymentAllocation3 }.Where(a => a != null && !a.IsEmpty && a.AllocationType == AllocationType.Percentage);
            if (parts.Sum(a => a.AllocationAmount) > 100m)
            {
                yield return new UIValidationResult(this, nameof(PaymentAllocation1), Severity.Error, Languages.BankingDetails_TotalPercentageOver);
            }
        }
    }
}
