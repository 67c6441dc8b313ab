namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A fault the payroll reporting server finds in a pay before it is recorded.</summary>
    public interface IPayrunValidationError
    {
    }
}
