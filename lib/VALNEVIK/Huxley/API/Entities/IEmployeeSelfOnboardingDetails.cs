namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The details of an employee who onboarded online, and the card they belong to.</summary>
    public interface IEmployeeSelfOnboardingDetails
    {
        int? EmployeeId { get; }
    }
}
