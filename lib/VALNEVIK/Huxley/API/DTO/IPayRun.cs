using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.DTO
{
    /// <summary>A pay run being processed: the pay period and the date the employees are paid.</summary>
    public interface IPayRun : IAggregateRoot
    {
        DateTime PaymentDate { get; set; }
        DateTime PayPeriodStart { get; set; }
        DateTime PayPeriodEnd { get; set; }
        int LeaveInAdvancePeriod { get; }
        int StandardPayPeriod { get; }
    }
}
