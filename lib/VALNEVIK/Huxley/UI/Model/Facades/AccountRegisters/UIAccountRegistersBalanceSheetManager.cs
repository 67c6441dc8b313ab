using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters
{
    /// <summary>A balance sheet account's registers: its balance carries on from year to year, starting from the activity before the rows and its opening balance.</summary>
    public class UIAccountRegistersBalanceSheetManager : UIAccountRegistersManager
    {
        public UIAccountRegistersBalanceSheetManager(IUIContext context, IEnumerable<IUIAccountRegisterStorage> storages, decimal preConvertUnlistedValue, decimal openingBalance, decimal postConvertUnlistedValue)
            : base(context, storages, preConvertUnlistedValue + postConvertUnlistedValue, openingBalance)
        {
        }

        protected override int FirstRowCounted(int index)
        {
            return 0;
        }

        protected override decimal StartingBalance(int index)
        {
            return UnlistedValue + OpeningBalance;
        }
    }
}
