namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Who starts an employee's online onboarding.</summary>
    public enum FlareOnboardingJourneyType
    {
        EmployeeInitiated,
        EmployerInitiated,
    }
}
