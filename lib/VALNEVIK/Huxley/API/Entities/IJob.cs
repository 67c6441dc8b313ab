using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A job that income and expenses are tracked against; jobs can sit under a header job.</summary>
    public interface IJob : IAggregateRoot
    {
        string Identifier { get; set; }
        string Name { get; set; }
        bool IsVisible { get; set; }
        bool IsHeader { get; set; }
        int? ParentJobId { get; set; }
        int? CustomerCardId { get; set; }
        /// <summary>Whether expenses bought for the job are kept to charge back to the customer.</summary>
        bool IsTrackingReimbursements { get; }
    }
}
