using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// The bank register's records: a blank entry of each kind the line records, the bank and
    /// credit card accounts, the next numbers of the account shown, and the entry to record.
    /// </summary>
    public interface IBankRegisterContainer : IObjectContainer
    {
        SpendMoneyHelperObject NewSpendMoneyHelperObject { get; }
        ReceiveMoneyHelperObject NewReceiveMoneyHelperObject { get; }
        SaleHelperObject NewSaleHelperObject { get; }
        PurchaseHelperObject NewPurchaseHelperObject { get; }
        IList<IAccount> CheckingAccountList { get; }
        IBankRegisterAccountContainer AccountContainer { get; }
        int EventAccountId { get; set; }
        string LastEventIdRead { get; set; }
        object HelperObjectToSave { get; set; }
        string CardName { get; set; }
        string StatementText { get; set; }
        string SalesLineDescription { get; set; }
    }
}
