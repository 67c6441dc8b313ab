namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>Where the report of a pay run to the tax office stands.</summary>
    public enum StpPayRunStatus
    {
        NotReported,
        Sent,
        Accepted,
        Rejected,
    }
}
