namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What a pay is checked against of an employee's payroll details: whose they are and whether the employee was terminated.</summary>
    public interface IEmployeePayrollDetailValidationProjection
    {
        int Id { get; set; }
        int EmployeeId { get; set; }
        int? TerminationDetailsId { get; set; }
    }
}
