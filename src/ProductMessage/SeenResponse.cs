/*
 * Server reply to a seen report, carrying a message id and an ignored flag.
 */
using System.Diagnostics.CodeAnalysis;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class SeenResponse : BaseResponse
    {
        public bool Ignored { get; set; }
        public string MessageId { get; set; }
    }
}
