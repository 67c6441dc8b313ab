/*
 * Receipt delivery status is shown only for online files in the Australia or New Zealand
 * compliance region with email receipts enabled.
 */
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
  public static class ReceiptDeliveryStatusVisibility
  {
    public static bool ShouldShow(
      bool isOnlineFile,
      ComplianceRegion region,
      bool emailReceiptsEnabled)
    {
      var isAnzRegion = region == ComplianceRegion.Australia || region == ComplianceRegion.NewZealand;
      return isOnlineFile && isAnzRegion && emailReceiptsEnabled;
    }
  }
}
