/*
 * Holds a job record exposed through several job interfaces. Each view's IsActive reads IsVisible,
 * so hiding a job makes it inactive in every view.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Job : IIntJob, IJobSummary, IJobLookup, ICardJob
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Identifier { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// New jobs start visible, and so active in every view.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        public bool IsHeader { get; set; }
        public int? ParentJobId { get; set; }
        public int? CustomerCardId { get; set; }
        public decimal PercentCompleted { get; set; }
        bool ICardJob.IsActive => IsVisible;
        public bool IsReimbursed { get; set; }
        /// <summary>
        /// The base job view reads its reimbursement tracking flag from IsReimbursed.
        /// </summary>
        bool IJob.IsTrackingReimbursements => IsReimbursed;
        bool IJobSummary.IsActive => IsVisible;
        bool IJobLookup.IsActive => IsVisible;
    }
}
