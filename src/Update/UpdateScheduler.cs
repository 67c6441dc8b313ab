/*
 * Runs an update in the background. StartUpdate builds the request and starts the orchestrator on
 * a task, and FinishUpdate waits for that task, then asks the orchestrator to finish with the
 * stored context. FinishUpdate must follow StartUpdate, since the task field is set only there.
 */
using AccountRight.UpdateServices;
using AccountRight.UpdateServices.Model;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities.WinRegistry;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Controllers.Update;
using AccountRight.UpdateServices.Model.Api;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class UpdateScheduler : IUpdateScheduler
    {
        private readonly IUpdateOrchestrator _updateOrchestrator;
        private readonly IUpdateRequestBuilder _requestBuilder;
        private IUpdateContext _updateContext;
        private Task _task;

        public UpdateScheduler(IUpdateRequestBuilder requestBuilder, IUpdateOrchestrator updateOrchestrator)
        {
            _requestBuilder = requestBuilder;
            _updateOrchestrator = updateOrchestrator;
        }

        public void StartUpdate(IUpdateContext updateContext, bool reset = false, bool waitForLonger = false)
        {
            _updateContext = updateContext;
            // The request is built inside the task, so building it also happens off the calling
            // thread.
            _task = Task.Factory.StartNew(() => _updateOrchestrator.Start(_requestBuilder.BuildRequest(updateContext, reset, waitForLonger)));
        }

        public virtual IUpdateInfo FinishUpdate(CancellationToken cancellationToken)
        {
            // Task.Wait throws OperationCanceledException if the token is canceled while waiting,
            // and AggregateException if the task faulted.
            _task.Wait(cancellationToken);

            if (!cancellationToken.IsCancellationRequested)
                return _updateOrchestrator.Finish(_updateContext);

            return null;
        }
    }
}
