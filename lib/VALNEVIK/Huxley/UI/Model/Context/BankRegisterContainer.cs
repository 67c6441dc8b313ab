/*
 * Carries the bank register's state between the context and the screen: a blank entry of each
 * kind, the bank and credit card accounts, and the shown account's next numbers. It also holds the
 * entry and texts the screen fills in before a save.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class BankRegisterContainer : IBankRegisterContainer
    {
        public SpendMoneyHelperObject NewSpendMoneyHelperObject { get; set; }
        public ReceiveMoneyHelperObject NewReceiveMoneyHelperObject { get; set; }
        public SaleHelperObject NewSaleHelperObject { get; set; }
        public PurchaseHelperObject NewPurchaseHelperObject { get; set; }
        public IList<IAccount> CheckingAccountList { get; set; } = new List<IAccount>();
        public IBankRegisterAccountContainer AccountContainer { get; set; }
        public int EventAccountId { get; set; }
        public string LastEventIdRead { get; set; }
        /// <summary>
        /// The screen sets this to one of the four helper types. Any other value makes the save
        /// record nothing.
        /// </summary>
        public object HelperObjectToSave { get; set; }
        public string CardName { get; set; }
        public string StatementText { get; set; }
        public string SalesLineDescription { get; set; }
    }
}
