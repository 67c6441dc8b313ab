// Stand-in for the update server, which can't be reached here: no update is ever on offer.
using VALNEVIK.Huxley.UI.Controllers.Update;

namespace AccountRight.UpdateServices.Model.Api
{
    public class UpdateOrchestrator : IUpdateOrchestrator
    {
        public UpdateRequest LastRequest { get; private set; }

        public void Start(UpdateRequest request)
        {
            LastRequest = request;
        }

        public IUpdateInfo Finish(IUpdateContext updateContext)
        {
            return new UpdateInfo(UpdateState.Unavailable);
        }
    }
}
