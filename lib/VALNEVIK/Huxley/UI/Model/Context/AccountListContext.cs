/*
 * Builds the accounts list screen's container from every row of the account table, each passed
 * through Database.Copy; the rows are read when the method is called.
 */
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The accounts list screen's context: every account of the file as summaries.</summary>
    public class AccountListContext : UIContext, IAccountListContext
    {
        public AccountListContext(IUIContext context) : base(context)
        {
        }

        public IAccountListContainer GetContainerObject()
        {
            // ToList reads the whole table at once, so rows added to the table later do not appear
            // in this container.
            return new AccountListContainer { Accounts = Database.Table<Data.Account>().Select(Database.Copy).ToList() };
        }
    }
}
