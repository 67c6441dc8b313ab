/*
 * Server reply listing messages, with a flag that says whether any came back.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class ListMessagesResponse : BaseResponse
    {
        public List<ArlPersistedMessageData> Messages { get; set; }
        public bool HasMessages { get; set; }
    }
}
