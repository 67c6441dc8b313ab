namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Whether an employee is a working holiday maker.</summary>
    public enum EmploymentCategory
    {
        Other,
        WorkingHolidayMaker,
        SeniorExecutive,
        StandardEmployee = Other,
    }
}
