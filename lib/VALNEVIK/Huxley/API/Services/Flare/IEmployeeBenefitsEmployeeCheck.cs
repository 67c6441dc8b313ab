namespace VALNEVIK.Huxley.API.Services.Flare
{
    /// <summary>The service's answer on whether the company's employees are known to it.</summary>
    public interface IEmployeeBenefitsEmployeeCheck
    {
    }
}
