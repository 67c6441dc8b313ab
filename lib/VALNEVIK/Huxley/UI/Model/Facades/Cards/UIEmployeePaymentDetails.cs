using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>
    /// How an employee is paid, as the card's payment details give it: the method, how many bank accounts the pay goes to, and
    /// those accounts (up to three, by their number on the card), each with how much of the pay it takes; the last account takes what is left.
    /// One account keeps the first alone; Percentage splits each account's part as a percentage of the pay.
    /// </summary>
    public class UIEmployeePaymentDetails : UIObject<IEmployee>
    {
        private NumberOfAllocationAccounts? _chosen;
        private readonly Dictionary<int, UIEmployeePayAllocation> _accounts = new Dictionary<int, UIEmployeePayAllocation>();

        public UIEmployeePaymentDetails()
        {
        }

        public UIEmployeePaymentDetails(IEmployee employee) : base(employee)
        {
        }

        public PayMethod PaymentMethod
        {
            get { return BusinessObject.PaymentMethod; }
            set { BusinessObject.PaymentMethod = value; OnPropertyChanged(nameof(PaymentMethod)); }
        }

        public NumberOfAllocationAccounts NumberOfAllocationAccounts
        {
            get
            {
                var kept = BusinessObject.PayAllocations.Values;
                return _chosen ?? (kept.Count < 2 ? NumberOfAllocationAccounts.One : kept.All(a => a.AllocationType == AllocationType.Percentage) ? NumberOfAllocationAccounts.Percentage : NumberOfAllocationAccounts.Many);
            }
            set
            {
                _chosen = value;
                foreach (var key in BusinessObject.PayAllocations.Keys.Where(k => value == NumberOfAllocationAccounts.One && k > 1).ToList())
                {
                    BusinessObject.PayAllocations.Remove(key);
                }
                foreach (var account in BusinessObject.PayAllocations.Values.Where(a => value == NumberOfAllocationAccounts.Percentage))
                {
                    account.AllocationType = AllocationType.Percentage;
                }
                OnPropertyChanged(nameof(NumberOfAllocationAccounts));
            }
        }

        public UIEmployeePayAllocation BankAccount1 => Account(1);

        public UIEmployeePayAllocation BankAccount2 => Account(2);

        public UIEmployeePayAllocation BankAccount3 => Account(3);

        private UIEmployeePayAllocation Account(int key)
        {
            if (!_accounts.TryGetValue(key, out var account))
            {
                account = new UIEmployeePayAllocation(BusinessObject.PayAllocations, key);
                account.SetContext(Context);
                account.UIPropertyChanged += ForwardUIPropertyChanged;
                _accounts.Add(key, account);
            }
            return account;
        }
    }
}
