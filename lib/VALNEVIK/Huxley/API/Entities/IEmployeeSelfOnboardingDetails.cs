namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The details of an employee who onboarded online, and the card they belong to.</summary>
    public interface IEmployeeSelfOnboardingDetails
    {
        int? EmployeeId { get; }
        string FirstName { get; }
        string FamilyName { get; }
        string EmailAddress { get; }
        string MobilePhone { get; }
        VALNEVIK.Huxley.API.Entities.PayrollAU.StpEmploymentBasis EmploymentBasis { get; }
        VALNEVIK.Huxley.API.Entities.PayrollAU.EmploymentCategory EmploymentCategory { get; }
    }
}
