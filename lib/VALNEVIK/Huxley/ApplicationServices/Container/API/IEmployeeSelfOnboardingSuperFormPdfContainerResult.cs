namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The super choice form an employee filled in while onboarding online.</summary>
    public interface IEmployeeSelfOnboardingSuperFormPdfContainerResult
    {
        string SuperFormBase64 { get; }
    }
}
