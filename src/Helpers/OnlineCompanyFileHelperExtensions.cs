using Huxley.Sync.Client;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class OnlineCompanyFileHelperExtensions
    {
        /// <summary>The local copy of the online file ("CLOUD:id") that this computer's sync links name; null when it has none.</summary>
        public static string GetLocalFilePathForOnlineFile(this IOnlineCompanyFileHelper helper, IUIContext context, string onlineCompanyFileName)
        {
            return context.CreateService<ISyncLinkCreationService>(false).GetLocalFilePathForOnlineFile(CompanyFileConstants.GetOnlineCompanyFileId(onlineCompanyFileName));
        }
    }
}
