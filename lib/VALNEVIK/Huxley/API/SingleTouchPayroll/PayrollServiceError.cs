namespace VALNEVIK.Huxley.API.SingleTouchPayroll
{
    /// <summary>Codes of the payroll services' validation results.</summary>
    public enum PayrollServiceError
    {
        None,
        PayrollReadinessCheckValidationError,
    }
}
