using System.Configuration;

namespace VALNEVIK.Huxley.UI.Model.Feature
{
    /// <summary>The single sign-on feature switch, read from the program's settings.</summary>
    public static class SsoServices
    {
        public static bool IsSsoFlowEnabled()
        {
            return string.Equals(ConfigurationManager.AppSettings["SsoFlowEnabled"], "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
