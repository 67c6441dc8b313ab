using VALNEVIK.Huxley.UI.Controllers.Accounts;

namespace VALNEVIK.Huxley.API.Core
{
    public static class BASLinkOptionsExtensions
    {
        /// <summary>Puts the default reporting choices on options not saved before.</summary>
        public static void SetDefaultsOnBASLinkOptions(this IBASLinkOptions options)
        {
            BASLinkUtils.SetDefaultsOnBASLinkOptions(options);
        }
    }
}
