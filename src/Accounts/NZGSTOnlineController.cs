/*
 * Opens the New Zealand GST online return in a web browser, using the configured base URL with the
 * company's data file GUID appended as text.
 */
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class NZGSTOnlineController
    {

        public static void LaunchOnlineReturn(IBrowserUtility browserUtility, VALNEVIK.Huxley.UI.API.Base.IController baseController)
        {
            browserUtility.LaunchWebBrowser(baseController.Context.Config.NZGstOnlineUrl + baseController.Context.CompanyLicence.DataFileGuid.ToString());
        }

    }
}
