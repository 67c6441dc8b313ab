namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Whether an employee still works for the business.</summary>
    public enum EmploymentStatus
    {
        Current,
        Ceased,
        Deceased,
        Stood_Down,
    }
}
