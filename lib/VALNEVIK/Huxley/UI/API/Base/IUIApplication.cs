namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The running program.</summary>
    public interface IUIApplication
    {
        string VersionDescription { get; }
        System.Version Version { get; }
        string FileVersion { get; }
        T CreateService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
    }
}
