namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The employment basis a pay run's employees are chosen by; All chooses any.</summary>
    public enum PayrollEmploymentType
    {
        All,
        FullTime,
        PartTime,
        Casual,
        LabourHire,
    }
}
