/*
 * Links a ledger account to a bank feed, recording the bank account type and registration status.
 */
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Data
{
    public class BankFeedAccount : IBankFeedAccount
    {
        public int Id { get; set; }
        public int AccountId { get; set; }
        public string BankAccountType { get; set; } = string.Empty;
        public string RegistrationStatus { get; set; }
    }
}
