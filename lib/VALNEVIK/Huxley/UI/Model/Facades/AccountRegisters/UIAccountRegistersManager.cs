using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters
{
    /// <summary>An account's register rows in order, and the balance after each.</summary>
    public abstract class UIAccountRegistersManager : IAccountRegistersManager
    {
        private readonly List<UIAccountRegister> _registers;

        protected UIAccountRegistersManager(IUIContext context, IEnumerable<IUIAccountRegisterStorage> storages, decimal unlistedValue, decimal openingBalance)
        {
            Context = context;
            UnlistedValue = unlistedValue;
            OpeningBalance = openingBalance;
            _registers = storages.Select(s => new UIAccountRegister(s, this)).ToList();
        }

        protected IUIContext Context { get; }

        protected decimal UnlistedValue { get; }

        protected decimal OpeningBalance { get; private set; }

        public IEnumerable<UIAccountRegister> UIRegisters => _registers;

        public void SetOpeningBalance(decimal openingBalance)
        {
            OpeningBalance = openingBalance;
        }

        /// <summary>The balance after the row; a thirteenth period's is the balance at its year's end.</summary>
        public decimal BalanceOf(UIAccountRegister register)
        {
            var index = _registers.IndexOf(register);
            var firstOfPeriod = FirstRowCounted(index);
            return StartingBalance(index) + _registers.Skip(firstOfPeriod).Take(index - firstOfPeriod + 1).Where(r => !r.IsPeriod13).Sum(r => r.Activity + r.Adjustment);
        }

        /// <summary>The first row whose activity counts towards the balance of the row at that index.</summary>
        protected abstract int FirstRowCounted(int index);

        protected abstract decimal StartingBalance(int index);

        protected int IndexOfYearStart(int index)
        {
            var lastPeriod13 = _registers.Take(index).ToList().FindLastIndex(r => r.IsPeriod13);
            return lastPeriod13 + 1;
        }
    }
}
