/*
 * Exposes the display name and last-accessed time of an online company file as read-only
 * properties. Both are read fresh from the wrapped CloudFileDisplayInfo on each access.
 */
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Collaboration
{
    /// <summary>A company file held online, as listed for opening.</summary>
    public class UIFindOnlineFiles : UIObject<CloudFileDisplayInfo>
    {
        public UIFindOnlineFiles()
        {
        }

        public UIFindOnlineFiles(CloudFileDisplayInfo file) : base(file)
        {
        }

        public string DisplayName => BusinessObject.DisplayName;

        /// <summary>
        /// Null when the file info carries no last-accessed time.
        /// </summary>
        public DateTime? LastAccessed => BusinessObject.LastAccessed;
    }
}
