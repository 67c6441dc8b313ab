namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Who starts an employee's online onboarding, and for an existing employee's review, which payroll reporting it follows.</summary>
    public enum FlareOnboardingJourneyType
    {
        EmployeeInitiated,
        EmployerInitiated,
        Employee,
        EmployeeStp2,
    }
}
