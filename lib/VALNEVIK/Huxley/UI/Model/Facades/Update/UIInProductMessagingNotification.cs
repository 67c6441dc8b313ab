using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.Update
{
    /// <summary>A product message as its window shows it: a title over the page at the message's address.</summary>
    public class UIInProductMessagingNotification
    {
        public UIInProductMessagingNotification(string title, Uri announcementUrl)
        {
            Title = title;
            AnnouncementUrl = announcementUrl;
        }

        public string Title { get; }

        public Uri AnnouncementUrl { get; }
    }
}
