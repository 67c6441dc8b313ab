/*
 * Holds the budget amount for one account in one month of one year.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class AccountBudget : IAccountBudget
    {
        public int AccountId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal Amount { get; set; }
    }
}
