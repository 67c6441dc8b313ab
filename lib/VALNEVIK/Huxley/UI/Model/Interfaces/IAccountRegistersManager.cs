/*
 * Exposes account register rows and takes an opening balance through a separate call.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    public interface IAccountRegistersManager
    {
        IEnumerable<UIAccountRegister> UIRegisters { get; }
        void SetOpeningBalance(decimal openingBalance);
    }
}
