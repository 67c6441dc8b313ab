using AccountRight.UpdateServices;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    /// <summary>
    /// Builds the update request for the new up updater service
    /// </summary>
    public interface IUpdateRequestBuilder
    {
        /// <summary>
        /// Builds the request.
        /// </summary>
        /// <param name="updateContext">The update context.</param>
        /// <param name="resume">Whether to resume and update (don't check if an update is necessary)</param>
        /// <param name="waitForLonger">Wait the max download time rather than a short one</param>
        /// <returns>
        /// an update request
        /// </returns>
        UpdateRequest BuildRequest(IUpdateContext updateContext, bool resume = false, bool waitForLonger = false);
    }
}
