using VALNEVIK.Huxley.UI.Controllers.Update;

namespace AccountRight.UpdateServices.Model.Api
{
    /// <summary>Asks the update server about an update and, when one is on offer, takes the user through it.</summary>
    public interface IUpdateOrchestrator
    {
        void Start(UpdateRequest request);
        IUpdateInfo Finish(IUpdateContext updateContext);
    }
}
