using System;
using VALNEVIK.Huxley.UI.Controllers.ProductMessage;

// ReSharper disable once CheckNamespace
namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class ProductMessageEntity : IProductMessage
    {
        public string ContentId { get; set; }
        public Uri AnnouncementUrl { get; set; }
        public string Trigger { get; set; }
    }

    /// <summary>
    /// A message built locally rather than fetched; closing it records the user's choice on the
    /// entity instead of telling the server.
    /// </summary>
    public class LocalMessageEntity : ProductMessageEntity
    {
        /// <summary>
        /// Handles special case where we don't want to reveal a notification again 
        /// after a user chooses "Don't do show again" e.g. used in Migration flow
        /// </summary>
        public bool DontShowAgain { get; set; }
    }
}
