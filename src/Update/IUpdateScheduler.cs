using AccountRight.UpdateServices;
using System.Threading;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    /// <summary>
    /// Coordinates the update of a coy file
    /// </summary>
    public interface IUpdateScheduler
    {
        /// <summary>
        /// Starts scheduling the update
        /// </summary>
        /// <param name="updateContext">The update context.</param>
        /// <param name="reset">whether the reset</param>
        /// <param name="waitForLonger">Waits longer before the download is assumed to have failed</param>
        void StartUpdate(IUpdateContext updateContext, bool reset = false, bool waitForLonger = false);

        /// <summary>
        /// Finishes the update.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// null if cancelled or an update info null is returned.
        /// </returns>
        IUpdateInfo FinishUpdate(CancellationToken cancellationToken);
    }
}
