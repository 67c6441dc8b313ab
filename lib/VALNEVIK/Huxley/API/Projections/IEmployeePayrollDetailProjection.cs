namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>An employee's payroll details as a pay run reads them.</summary>
    public interface IEmployeePayrollDetailProjection : IEmployeePayrollDetailValidationProjection
    {
        int WagesExpenseAccountId { get; }
    }
}
