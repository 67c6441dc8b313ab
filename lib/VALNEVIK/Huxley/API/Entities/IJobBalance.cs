using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A job's balance in one income or expense account from before the company file's conversion date.</summary>
    public interface IJobBalance : IAggregateRoot
    {
        int JobId { get; set; }
        int AccountId { get; set; }
        string AccountName { get; set; }
        decimal OpeningBalance { get; set; }
    }
}
