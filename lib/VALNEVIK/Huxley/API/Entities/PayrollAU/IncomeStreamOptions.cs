namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>The kind of income an employee is paid, as single touch payroll reports it.</summary>
    public enum IncomeStreamOptions
    {
        NoneSelected,
        SalaryOrWages,
        JobSeekerPayment,
        Other,
        Superannuation,
    }
}
