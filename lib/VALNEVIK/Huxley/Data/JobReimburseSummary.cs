/*
 * One job in a reimbursement list: its number, name, reimbursable amount, and whether it is marked
 * reimbursed.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class JobReimburseSummary : IJobReimburseSummary
    {
        public int Id { get; set; }
        public string JobNumber { get; set; }
        public string JobName { get; set; }
        public decimal ReimbursableAmount { get; set; }
        public bool IsReimbursed { get; set; }
    }
}
