using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Data
{
    public class BankFeedAccount : IBankFeedAccount
    {
        public int AccountId { get; set; }
        public string RegistrationStatus { get; set; }
    }
}
