/*
 * Decides whether an account's active flag may be changed, using the company's default account
 * settings held on the UI context. GetCurrentEarningsAccountId finds the retained earnings default
 * account. CanChangeIsActiveProperty uses it to refuse that account, and it also refuses any
 * header account. AccountHelperAccount carries only the id and header flag that the check needs.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.API.Base;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class AccountsHelper
    {
        public static int? GetCurrentEarningsAccountId(IUIContext context)
        {
            // If several settings are of the retained earnings type, FirstOrDefault takes the
            // first one in the context's order.
            var defaultEarningsAccount = context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.RetainedEarnings);
            if (defaultEarningsAccount == null)
            {
                return null;
            }

            return defaultEarningsAccount.AccountId;
        }

        public static bool CanChangeIsActiveProperty(IUIContext context, AccountHelperAccount account)
        {
            var defaultEarningsAccountId = GetCurrentEarningsAccountId(context);

            // With no retained earnings default the id is null, and GetValueOrDefault turns it
            // into 0, so an account whose Id is 0 is refused as well.
            if (defaultEarningsAccountId.GetValueOrDefault() == account.Id)
            {
                return false;
            }

            if (account.IsHeader)
            {
                return false;
            }

            return true;
        }

        public class AccountHelperAccount
        {
            public AccountHelperAccount(int id, bool isHeader)
            {
                Id = id;
                IsHeader = isHeader;
            }

            public int Id { get; private set; }

            public bool IsHeader { get; private set; }
        }
    }
}
