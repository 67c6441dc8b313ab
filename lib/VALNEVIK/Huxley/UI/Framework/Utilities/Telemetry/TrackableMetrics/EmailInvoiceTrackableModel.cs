/*
 * Holds the values recorded when an invoice is e-mailed: the file and invoice ids, which may be
 * null, the sending method, the action's status, and whether the SMS notification box was ticked.
 */
using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The telemetry event of an invoice being e-mailed.</summary>
    public class EmailInvoiceTrackableModel
    {
        public Guid? CompanyDataFileId { get; set; }
        public Guid? InvoiceId { get; set; }
        public EmailMethods EmailMethod { get; set; }
        public ActionStatus ActionStatus { get; set; }
        public bool IsSmsNotificationChecked { get; set; }
    }
}
