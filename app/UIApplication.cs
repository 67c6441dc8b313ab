using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.App
{
    /// <summary>The running program as the screens see it.</summary>
    public class UIApplication : IUIApplication
    {
        public string VersionDescription => typeof(UIApplication).Assembly.GetName().Version.ToString();

        public System.Version Version => typeof(UIApplication).Assembly.GetName().Version;

        public string FileVersion => System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(UIApplication).Assembly.Location).FileVersion;

        /// <summary>A service that needs no open company file, such as the checks made before opening one.</summary>
        public T CreateService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase
        {
            return new UI.Model.Facades.Common.UIContext(null, null).CreateService<T>();
        }
    }
}
