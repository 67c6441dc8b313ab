/*
 * Holds a custom email's subject and message for one sale and email type. The interface's Body
 * reads Message.
 */
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;

namespace VALNEVIK.Huxley.Data
{
    public class CustomEmailContent : ICustomEmailContent
    {
        public int Id { get; set; }
        public EmailType EmailType { get; set; }
        public int SaleId { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        string ICustomEmailContent.Body => Message;
    }
}
