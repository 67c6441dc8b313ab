namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>Whether a pay run pays all employees of its frequency or the one chosen.</summary>
    public enum ProcessEmployeeOption
    {
        All = 0,
        Filtered = 1,
    }
}
