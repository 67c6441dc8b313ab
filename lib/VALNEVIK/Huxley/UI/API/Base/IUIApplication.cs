/*
 * The application-level contract: version details, creating services with or without a given
 * company file, and turning a core company file into its UI form. It also carries cloud login
 * state and context, configuration settings, and events for cloud login changes and diagnostic
 * mode changes, the latter carrying a bool.
 */
namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The running program.</summary>
    public interface IUIApplication
    {
        string VersionDescription { get; }
        string FileVersion { get; }
        T CreateService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
        T CreateCollabService<T>() where T : class;
        T CreateService<T>(IUICompanyFile companyFile) where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
        IUICompanyFile GetCompanyFile(VALNEVIK.Huxley.API.Core.ICompanyFile connection);
        System.Version Version { get; }
        bool IsOnlineProduct { get; }
        bool LoggedIntoCloud { get; }
        VALNEVIK.Huxley.Utilities.ServiceContext.ICloudContext CloudContext { get; }
        IHuxleyConfigurationSettings HuxleyConfigurationSettings { get; }
        event System.EventHandler CloudLoginStatusChanged;
        event System.EventHandler<bool> DiagnosticModeChanged;
    }
}
