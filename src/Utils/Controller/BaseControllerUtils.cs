/*
 * Reports whether pay-direct activation applies: true only for ComplianceRegion.AU, false for
 * every other region.
 */
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.Controller
{
    public static class BaseControllerUtils
    {
        public static bool ShouldActivatePayDirect(ComplianceRegion complianceRegion)
        {
            return complianceRegion == ComplianceRegion.AU;
        }
    }

}
