namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The details an employee gave while onboarding online, as a PDF.</summary>
    public interface IEmployeeSelfOnboardingSnapshotPdfContainerResult
    {
        string SnapshotPdfBase64 { get; }
    }
}
