/*
 * Treats two statement lines as equal when their BankFeedTransactionId values match, so set
 * operations such as Intersect match lines by transaction id rather than by reference.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    using System.Collections.Generic;
    using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
    using VALNEVIK.Huxley.UI.Model.Facades.Banking;

    public class UIBankFeedStatementLineEqualityComparer : IEqualityComparer<UIBankFeedStatementLine>
    {
        public bool Equals(UIBankFeedStatementLine x, UIBankFeedStatementLine y)
        {
            return x.BankFeedTransactionId == y.BankFeedTransactionId;
        }

        public int GetHashCode(UIBankFeedStatementLine codeh)
        {
            return codeh.BankFeedTransactionId.GetHashCode();
        }
    }
}
