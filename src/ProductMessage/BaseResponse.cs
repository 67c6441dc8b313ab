/*
 * Common base for server replies, carrying an optional error message text.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class BaseResponse
    {
        public string ErrorMessage { get; set; }
    }
}
