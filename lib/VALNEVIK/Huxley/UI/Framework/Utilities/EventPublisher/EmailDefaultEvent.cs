/*
 * Event payload holding the subjects and bodies of the new and amendment pay summary e-mails. The
 * properties are privately settable and change only through SetPaymentSummaryEmailFields.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>The pay summary e-mail defaults were changed in the preferences.</summary>
    public class EmailDefaultEvent
    {
        public string NewPaySummaryEmailBody { get; private set; }
        public string NewPaySummaryEmailSubject { get; private set; }
        public string AmendmentPaySummaryEmailBody { get; private set; }
        public string AmendmentPaySummaryEmailSubject { get; private set; }

        /// <summary>
        /// Sets all four fields at once, so a caller updating one must pass the others as well or
        /// they are overwritten.
        /// </summary>
        public void SetPaymentSummaryEmailFields(string newBody, string newSubject, string amendmentBody, string amendmentSubject)
        {
            NewPaySummaryEmailBody = newBody;
            NewPaySummaryEmailSubject = newSubject;
            AmendmentPaySummaryEmailBody = amendmentBody;
            AmendmentPaySummaryEmailSubject = amendmentSubject;
        }
    }
}
