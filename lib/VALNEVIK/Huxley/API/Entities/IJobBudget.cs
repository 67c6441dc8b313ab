using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What a job is budgeted to earn or spend in one income or expense account.</summary>
    public interface IJobBudget : IAggregateRoot
    {
        int JobId { get; set; }
        int AccountId { get; set; }
        string AccountName { get; set; }
        decimal Budget { get; set; }
    }
}
