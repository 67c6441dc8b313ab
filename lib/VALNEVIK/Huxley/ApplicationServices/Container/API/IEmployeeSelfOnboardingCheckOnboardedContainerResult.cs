namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Whether an employee onboarded online and a snapshot of the details was made.</summary>
    public interface IEmployeeSelfOnboardingCheckOnboardedContainerResult
    {
        bool FlareOnboarded { get; }
        bool SnapshotCreated { get; }
    }
}
