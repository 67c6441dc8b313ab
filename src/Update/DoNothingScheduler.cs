/*
 * A no-op update scheduler: StartUpdate does nothing, and FinishUpdate always returns an
 * UpdateInfo in the Unavailable state, ignoring the cancellation token.
 */
using System.Threading;
using AccountRight.UpdateServices;
using AccountRight.UpdateServices.Model;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class DoNothingScheduler : IUpdateScheduler
    {
        public void StartUpdate(IUpdateContext updateContext, bool reset = false, bool waitForLonger = false)
        {
        }

        public IUpdateInfo FinishUpdate(CancellationToken cancellationToken)
        {
            return new UpdateInfo(UpdateState.Unavailable);
        }
    }
}
