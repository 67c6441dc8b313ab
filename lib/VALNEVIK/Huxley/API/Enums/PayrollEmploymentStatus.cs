namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The employment status a pay run's employees are chosen by; All chooses any.</summary>
    public enum PayrollEmploymentStatus
    {
        All,
        Current,
        Ceased,
        Deceased,
        Stood_Down,
    }
}
