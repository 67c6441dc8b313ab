namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>The basis an employee is employed on, as payroll reporting names it.</summary>
    public enum StpEmploymentBasis
    {
        NoneSelected,
        FullTime,
        PartTime,
        Casual,
        Labour,
        SeasonalWorker,
        JobKeeper
    }
}
