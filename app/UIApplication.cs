using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.App
{
    /// <summary>The running program as the screens see it.</summary>
    public class UIApplication : IUIApplication
    {
        public event System.EventHandler CloudLoginStatusChanged;

        public event System.EventHandler<bool> DiagnosticModeChanged;

        public System.Version Version => typeof(UIApplication).Assembly.GetName().Version;

        /// <summary>Whether this installation offers online company files ("IsOnlineProduct" in the program's settings).</summary>
        public bool IsOnlineProduct => bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["IsOnlineProduct"], out var online) && online;

        public VALNEVIK.Huxley.Utilities.ServiceContext.ICloudContext CloudContext => VALNEVIK.Huxley.Utilities.ServiceContext.CloudContext.Current;

        /// <summary>Signed in to the online services once the sign-in named the user.</summary>
        public bool LoggedIntoCloud => !string.IsNullOrEmpty(CloudContext.LoggedInMyUsername);

        public IHuxleyConfigurationSettings HuxleyConfigurationSettings { get; } = new UI.Model.Context.HuxleyConfigurationSettings();

        public T CreateService<T>(IUICompanyFile companyFile) where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase
        {
            return companyFile.CreateService<T>();
        }

        /// <summary>The company file opened through that connection, as the screens know it.</summary>
        public IUICompanyFile GetCompanyFile(VALNEVIK.Huxley.API.Core.ICompanyFile connection)
        {
            return (IUICompanyFile)connection;
        }

        public T CreateCollabService<T>() where T : class
        {
            return new UI.Model.Facades.Common.UIContext(null, null).CreateCollabService<T>();
        }

        public string VersionDescription => typeof(UIApplication).Assembly.GetName().Version.ToString();

        public string FileVersion => System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(UIApplication).Assembly.Location).FileVersion;

        /// <summary>A service that needs no open company file, such as the checks made before opening one.</summary>
        public T CreateService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase
        {
            return new UI.Model.Facades.Common.UIContext(null, null).CreateService<T>();
        }
    }
}
