namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>The kind of employee, as payroll reporting names it.</summary>
    public enum EmploymentCategory
    {
        StandardEmployee,
        SeniorExecutive,
        WorkingHolidayMaker,
        Other
    }
}
