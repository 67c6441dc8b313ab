using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters
{
    /// <summary>
    /// A profit and loss account's registers: its balance is the year to date, starting again each
    /// financial year; the opening balance belongs to the current (last) year of the rows.
    /// </summary>
    public class UIAccountRegistersProfitAndLossManager : UIAccountRegistersManager
    {
        public UIAccountRegistersProfitAndLossManager(IUIContext context, IEnumerable<IUIAccountRegisterStorage> storages, decimal unlistedValue, decimal openingBalance)
            : base(context, storages, unlistedValue, openingBalance)
        {
        }

        protected override int FirstRowCounted(int index)
        {
            return IndexOfYearStart(index);
        }

        protected override decimal StartingBalance(int index)
        {
            return IndexOfYearStart(index) == 0 ? UnlistedValue : OpeningBalance;
        }
    }
}
