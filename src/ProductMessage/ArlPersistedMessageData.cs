/*
 * Holds one message record as the message server sends it, and turns it into a product message
 * whose announcement address always carries a scheme.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class ArlPersistedMessageData
    {
        public string MessageId { get; set; }
        public string MessageContent { get; set; }
        public string Trigger { get; set; }

        public IProductMessage ConvertToProductMessage()
        {
            var url =
                MessageContent.StartsWith("http://") || MessageContent.StartsWith("https://") ?
                    MessageContent :
                    String.Format("http://{0}", MessageContent);
            return new ProductMessageEntity
            {
                AnnouncementUrl = new Uri(url),
                ContentId = MessageId,
                Trigger = Trigger
            };
        }
    }
}
