/*
 * Adapts an update description to IUIUpdateInfo, passing its version text and release-notes HTML
 * through unchanged.
 */
using VALNEVIK.Huxley.UI.Controllers.Update;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Update
{
    public class UIUpdateInfo : IUIUpdateInfo
    {
        private readonly IUpdateInfo _update;

        public UIUpdateInfo(IUpdateInfo update)
        {
            _update = update;
        }

        public string NewVersionDetailText => _update.NewVersion;

        public string HTMLForNotificationWindowDetail => _update.ReleaseNotesHtml;
    }
}
