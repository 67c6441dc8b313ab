using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.App
{
    /// <summary>The running program as the screens see it.</summary>
    public class UIApplication : IUIApplication
    {
        public string VersionDescription => typeof(UIApplication).Assembly.GetName().Version.ToString();
    }
}
