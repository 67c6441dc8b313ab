using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A bank account an employee's pay goes to, by its number on the card: its BSB, number and name, and the amount or percentage of the pay it takes. The card keeps it once a field is given.</summary>
    public class UIEmployeePayAllocation : UIObject<IEmployeePayAllocation>
    {
        private readonly IDictionary<int, IEmployeePayAllocation> _allocations;
        private readonly int _key;

        public UIEmployeePayAllocation()
        {
        }

        public UIEmployeePayAllocation(IDictionary<int, IEmployeePayAllocation> allocations, int key) : base(allocations.TryGetValue(key, out var kept) ? kept : new Data.PayAllocation())
        {
            _allocations = allocations;
            _key = key;
        }

        public string BankNumber
        {
            get { return BusinessObject.BankingDetails.BankNumber; }
            set { if (value != BankNumber) { Kept.BankingDetails.BankNumber = value; OnPropertyChanged(nameof(BankNumber)); } }
        }

        public string AccountNumber
        {
            get { return BusinessObject.BankingDetails.AccountNumber; }
            set { if (value != AccountNumber) { Kept.BankingDetails.AccountNumber = value; OnPropertyChanged(nameof(AccountNumber)); } }
        }

        public string AccountName
        {
            get { return BusinessObject.BankingDetails.AccountName; }
            set { if (value != AccountName) { Kept.BankingDetails.AccountName = value; OnPropertyChanged(nameof(AccountName)); } }
        }

        public AllocationType AllocationType
        {
            get { return BusinessObject.AllocationType; }
            set { if (value != AllocationType) { Kept.AllocationType = value; OnPropertyChanged(nameof(AllocationType)); } }
        }

        public decimal AllocationAmount
        {
            get { return BusinessObject.AllocationAmount; }
            set { if (value != AllocationAmount) { Kept.AllocationAmount = value; OnPropertyChanged(nameof(AllocationAmount)); } }
        }

        /// <summary>The allocation, kept on the card from its first field given.</summary>
        private IEmployeePayAllocation Kept
        {
            get
            {
                _allocations[_key] = BusinessObject;
                return BusinessObject;
            }
        }
    }
}
