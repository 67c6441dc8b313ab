using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public static class FormattingUtility
    {
        /// <summary>The server of a network library file's name, shown beside it in the recent files.</summary>
        public static string GetMruComputerName(string companyFileName)
        {
            if (!CompanyFileConstants.IsNetworkModeFile(companyFileName))
            {
                return null;
            }
            var rest = companyFileName.Substring(CompanyFileConstants.NetworkPrefix.Length);
            var end = rest.IndexOf(':');
            return end < 0 ? rest : rest.Substring(0, end);
        }
    }
}
