namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A fault the payroll reporting server finds in a pay before it is recorded.</summary>
    public interface IPayrunValidationError
    {
    }
}
