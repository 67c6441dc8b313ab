/*
 * An e-mail with settable sender name and address, To and Cc recipients held as arrays, a subject,
 * a body, and content given as a sequence of items.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>An e-mail as the online notification service sends it.</summary>
    public interface IEmailMessage
    {
        string FromName { get; set; }
        string FromEmail { get; set; }
        IEmailMessageTo[] To { get; set; }
        IEmailMessageTo[] CcToEmail { get; set; }
        string Subject { get; set; }
        string MessageBody { get; set; }
        IEnumerable<IEmailContent> Content { get; set; }
    }
}
