/*
 * Compares the check-out revision held online with the local one. A mismatch only matters when the
 * file is checked out, and every result is logged.
 */
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    internal static class CheckOutRevisionChecker
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public static bool IsOk(bool isCheckedOut, int onlineCheckoutRevision, int localCheckOutRevision)
        {
            // When not checked out, the result is true whatever the revisions are. For example,
            // (true, 5, 4) gives false and logs a warning, while (false, 5, 4) gives true.
            var getRevisionsMatch = !(isCheckedOut) || onlineCheckoutRevision == localCheckOutRevision;

            if(!getRevisionsMatch)
            {
                _logger.Warning(string.Format("Checkout revision conflict detected. Online revision: {0}, Local revision: {1}", onlineCheckoutRevision, localCheckOutRevision));
            }
            else
            {
                _logger.Information(string.Format("Checkout revision matches. Revision: {0}", onlineCheckoutRevision));
            }

            return getRevisionsMatch;
        }
    }
}
