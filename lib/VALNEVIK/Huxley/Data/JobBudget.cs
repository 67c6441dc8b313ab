/*
 * Budget figure for one account within one job, carrying the account name. IsNew holds while Id is
 * zero.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class JobBudget : IJobBudget
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int JobId { get; set; }
        public int AccountId { get; set; }
        public string AccountName { get; set; }
        public decimal Budget { get; set; }
    }
}
