namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Names the register of one account for one month.</summary>
    public class AccountRegisterKey
    {
        public AccountRegisterKey(int accountId, int year, int month)
        {
            AccountId = accountId;
            Year = year;
            Month = month;
        }

        public int AccountId { get; }
        public int Year { get; }
        public int Month { get; }
    }
}
