namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employee's employment basis as single touch payroll reports it.</summary>
    public enum StpEmploymentBasis
    {
        None,
        FullTime,
        PartTime,
        Casual,
        LabourHire,
        Irregular,
        SeniorOffice,
        FixedTerm,
        SeasonalWorker,
        JobKeeper,
        NoneSelected = None,
        Labour = LabourHire,
    }
}
