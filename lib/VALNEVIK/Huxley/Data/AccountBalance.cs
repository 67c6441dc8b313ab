/*
 * Carries an account id with its current balance, which may be absent.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class AccountBalance : IAccountBalance
    {
        public int AccountId { get; set; }
        public decimal? CurrentBalance { get; set; }
    }
}
