/*
 * Extracts a company file guid from a file name. It also opens the portal to update a
 * subscription, using context, ids, a dialog status and a portal settings helper.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IOnlineCompanyFileHelper
    {
        Guid ExtractCompanyFileId(string fileName);
        void LaunchPortalUriToUpdateSubscription(IUIContext context, Guid companyFileId, Guid? dataFileGuid, DialogResultStatus dialogResultStatus, IValnevikPortalSettingsHelper portalSettingsHelper);
    }
}
