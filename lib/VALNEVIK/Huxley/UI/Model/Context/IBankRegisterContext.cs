/*
 * Declares the bank register screen's context. It provides the register type, a container that can
 * be pointed at another account, event counts, and validation of spend and receive money recurring
 * templates.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IBankRegisterContext : IUIContext, IUIContainerProcessContext
    {
        /// <summary>
        /// Settable, so one context can serve each kind of bank register.
        /// </summary>
        BankRegisterType RegisterType { get; set; }
        IBankRegisterContainer GetContainerObject();
        void UpdateAccountContainerById(int accountId);
        /// <summary>
        /// Maps each business event uid passed in to a count.
        /// </summary>
        Dictionary<string, int> GetCount(List<string> businessEventUids);
        IEnumerable<IValidationResult> ValidateBankRegisterSpendMoneyRecurringTemplate(ISpendMoneyHelperObject helperObject);
        IEnumerable<IValidationResult> ValidateBankRegisterReceiveMoneyRecurringTemplate(IReceiveMoneyHelperObject helperObject);
    }
}
