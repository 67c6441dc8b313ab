using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The bank and deposit adjustments being entered, and once saved the transactions recorded.</summary>
    public interface IBankDepositAdjustmentsContainer : IObjectContainer
    {
        IBankDepositAdjustments BankDepositAdjustment { get; set; }
    }
}
