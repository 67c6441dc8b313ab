/*
 * Wraps a pay summary for printing or emailing a pay slip. The identity, payee, date, amount and
 * email address are read from the summary. Subject, Message, the tick and ReadOnly can be set here
 * without changing the summary.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIEmployeePaymentEventSummary : UIObject<IEmployeePaymentEventSummary>, VALNEVIK.Huxley.UI.API.Base.IUICheckable
    {
        public UIEmployeePaymentEventSummary()
        {
        }

        public UIEmployeePaymentEventSummary(IEmployeePaymentEventSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string EventId => BusinessObject.EventId;

        public string Payee => BusinessObject.Payee;

        public System.DateTime PaymentDate => BusinessObject.PaymentDate;

        public decimal Amount => BusinessObject.Amount;

        public System.Guid Uid => BusinessObject.Uid;

        /// <summary>
        /// Reads EventId, the same value the EventId property gives.
        /// </summary>
        public string ChequeNumber => BusinessObject.EventId;

        public string EmailAddress => BusinessObject.EmailAddress;

        private string _subject;

        public string Subject
        {
            // Until a subject is set, the summary's own subject is shown, and setting null brings
            // it back. Message works the same way.
            get { return _subject ?? BusinessObject.Subject; }
            set { _subject = value; OnPropertyChanged(nameof(Subject)); }
        }

        private string _message;

        public string Message
        {
            get { return _message ?? BusinessObject.Message; }
            set { _message = value; OnPropertyChanged(nameof(Message)); }
        }

        /// <summary>
        /// Starts ticked, so every summary is included until the user clears it.
        /// </summary>
        private bool _checked = true;

        /// <summary>Ticked to be printed or sent.</summary>
        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        /// <summary>
        /// A plain flag with no change notice.
        /// </summary>
        public bool ReadOnly { get; set; }
    }
}
