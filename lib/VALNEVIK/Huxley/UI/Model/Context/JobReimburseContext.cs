using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the job reimbursement screen: a customer's jobs with what was spent on them
    /// (spend money and bill lines allocated to the job, before tax), split into those still to be
    /// reimbursed and those reimbursed. Saving moves the jobs the screen ticked to the other list.
    /// </summary>
    public class JobReimburseContext : ContainerProcessContext<IJobReimburseContainer>
    {
        public JobReimburseContext(IUIContext session) : base(session)
        {
            Container = new JobReimburseContainer();
        }

        /// <summary>The customer's jobs; jobs are linked to customers only, so the kind of employee the screen passes narrows nothing.</summary>
        public IJobReimburseContainer GetContainerObject(int cardId, int employeeType)
        {
            var card = Database.Table<Card>().FirstOrDefault(c => c.Id == cardId);
            Container = new JobReimburseContainer { Card = card };
            var jobs = Database.Table<Job>().Where(j => j.CustomerCardId == cardId && !j.IsHeader).OrderBy(j => j.Identifier).Select(Summary).ToList();
            return new JobReimburseContainer
            {
                Card = card,
                JobsToReimbursed = jobs.Where(j => !j.IsReimbursed).ToList(),
                JobsReimbursed = jobs.Where(j => j.IsReimbursed).ToList()
            };
        }

        private IJobReimburseSummary Summary(Job job)
        {
            var spent = Database.Table<CashPayment>().SelectMany(p => p.Lines.OfType<CashPaymentLine>().Where(l => l.JobId == job.Id).Select(l => l.Amount - Services.Entities.CashEventRules.Tax(Database, l.TaxCodeId, l.Amount, p.IsTaxInclusive)))
                .Concat(Database.Table<PurchaseEvent>().SelectMany(b => b.Lines.Where(l => l.JobId == job.Id).Select(l => b.IsTaxInclusive ? l.Amount - l.TaxAmount : l.Amount)))
                .Sum();
            return new JobReimburseSummary { Id = job.Id, JobNumber = job.Identifier, JobName = job.Name, ReimbursableAmount = spent, IsReimbursed = job.IsReimbursed };
        }

        protected override object SaveContainer(IJobReimburseContainer container)
        {
            var moved = container.JobsReimbursed ?? new List<IJobReimburseSummary>();
            foreach (var summary in moved)
            {
                var job = Database.Table<Job>().FirstOrDefault(j => j.Id == summary.Id);
                if (job != null)
                {
                    job.IsReimbursed = !container.IsReimbursed;
                }
            }
            Database.Save();
            Container = new JobReimburseContainer { Card = container.Card };
            return moved;
        }
    }
}
