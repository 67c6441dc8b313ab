namespace VALNEVIK.Huxley.API.DTO
{
    /// <summary>Leave paid in advance: the pay periods of leave paid on top of the standard pay periods.</summary>
    public interface IPayRunLeaveInAdvance
    {
        int LeaveInAdvancePeriod { get; set; }
        int StandardPayPeriod { get; set; }
    }
}
