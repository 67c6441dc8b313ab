/*
 * Holds the account the bank register shows and the next event numbers for that account's cash
 * payments and cash receipts.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class BankRegisterAccountContainer : IBankRegisterAccountContainer
    {
        public int AccountId { get; set; }
        public string LastEventIdCashPayment { get; set; }
        public string LastEventIdCashReceipt { get; set; }
    }
}
