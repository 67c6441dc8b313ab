namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>How an employee's employment ended.</summary>
    public enum EmployeeTerminationMethod
    {
        NotTerminated,
        Resigned,
        Dismissed,
        Redundancy,
    }
}
