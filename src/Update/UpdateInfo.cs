using AccountRight.UpdateServices.Model;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    /// <summary>The updater's state of an update, as the update screens show it.</summary>
    public class UpdateInfo : IUpdateInfo
    {
        public UpdateInfo(UpdateState state)
        {
            State = state;
        }

        public UpdateState State { get; }

        public string NewVersion => State.NewVersion;

        public string ReleaseNotesHtml => State.ReleaseNotesHtml;
    }
}
