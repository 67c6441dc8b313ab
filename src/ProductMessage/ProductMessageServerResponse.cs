/*
 * Server reply to a list request. It holds the messages and the trigger text for the message shown
 * when a company file opens.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class ProductMessageServerResponse : BaseResponse
    {
        public const string LoginMessageTrigger = "CompanyFile.Open";

        public List<ArlPersistedMessageData> Messages { get; set; }
        public bool HasMessages { get; set; }
    }
}
