using System;

namespace VALNEVIK.Huxley.API.DTO
{
    /// <summary>What a pay run is started with: its dates, which employees it pays and the leave paid in advance.</summary>
    public interface IPayRunParameters
    {
        IPayRunFilter Filter { get; set; }
        IPayRunLeaveInAdvance LeaveInAdvance { get; set; }
        DateTime PaymentDate { get; set; }
        DateTime PayPeriodStart { get; set; }
        DateTime PayPeriodEnd { get; set; }
        DateTime? TaxTableRevisionDate { get; set; }
    }
}
