/*
 * Wraps one bank deposit adjustment for reading or replacing; it starts null.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BankDepositAdjustmentsContainer : IBankDepositAdjustmentsContainer
    {
        public IBankDepositAdjustments BankDepositAdjustment { get; set; }
    }
}
