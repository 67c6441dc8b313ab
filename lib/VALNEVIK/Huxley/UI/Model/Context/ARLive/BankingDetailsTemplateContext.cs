using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>The session of the bank accounts of one employee's pay, which can keep them on the employee's card.</summary>
    public class BankingDetailsTemplateContext : UIContext, IBankingDetailsTemplateContext
    {
        public BankingDetailsTemplateContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The employee is paid by that method to the bank accounts of the pay, in the same split, from now on.</summary>
        public void UpdateEmployeePaymentDetails(int employeeId, PayMethod payMethod, IDictionary<int, IEmployeePaymentTemplateAllocation> allocations)
        {
            var card = Database.FindById<Card>(employeeId);
            card.PaymentMethod = payMethod;
            card.PayAllocations = allocations.ToDictionary(a => a.Key, a => (IEmployeePayAllocation)new PayAllocation
            {
                AllocationAmount = a.Value.AllocationAmount,
                AllocationType = a.Value.AllocationType,
                BankingDetails = new BankingDetails { BankNumber = a.Value.BankingDetails.BankNumber, AccountNumber = a.Value.BankingDetails.AccountNumber, AccountName = a.Value.BankingDetails.AccountName, ABAAccountNumber = a.Value.BankingDetails.ABAAccountNumber },
            });
            Database.Save();
        }
    }
}
