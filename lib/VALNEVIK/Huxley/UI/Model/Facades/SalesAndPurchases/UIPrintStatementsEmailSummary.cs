/*
 * Wraps a statement summary for a row of the e-mail list, showing the payee and balance due and
 * carrying up to five card addresses. The tick is kept here, while the recipient, subject and body
 * go straight into the wrapped summary's EmailTo, EmailSubject and EmailBody. Each row starts
 * addressed to EmailAddress1. Choosing an address in SelectedEmailAddress copies it to
 * CurrentSelectedEmailAddress and then, through GridEmailAddress, into EmailTo.
 */
using System;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>
    /// A statement to e-mail: ticked to send it, to the card address chosen (or one typed in the
    /// list), with its subject and message.
    /// </summary>
    public class UIPrintStatementsEmailSummary : UIObject<IPrintStatementsEmailSummary>, IUICheckable
    {
        private bool _checked;
        private EmailAddressNames _selectedEmailAddress;

        public UIPrintStatementsEmailSummary()
        {
        }

        public UIPrintStatementsEmailSummary(IPrintStatementsEmailSummary summary) : base(summary)
        {
            // EmailTo is set on the summary itself, so building the row raises no notification.
            // The default zero of _selectedEmailAddress already points at index 0, EmailAddress1.
            CurrentSelectedEmailAddress = summary.EmailAddress1;
            summary.EmailTo = CurrentSelectedEmailAddress;
        }

        public bool Checked
        {
            get => _checked;
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;

        public Guid? PayeeUID => BusinessObject.PayeeUID;

        public string Payee => BusinessObject.Payee;

        public decimal BalanceDue => BusinessObject.BalanceDue;

        public string EmailAddress1 => BusinessObject.EmailAddress1;

        public string EmailAddress2 => BusinessObject.EmailAddress2;

        public string EmailAddress3 => BusinessObject.EmailAddress3;

        public string EmailAddress4 => BusinessObject.EmailAddress4;

        public string EmailAddress5 => BusinessObject.EmailAddress5;

        /// <summary>Which of the card's addresses the statement goes to; choosing one sends it there.</summary>
        public EmailAddressNames SelectedEmailAddress
        {
            get => _selectedEmailAddress;
            set
            {
                _selectedEmailAddress = value;
                // Maps the enum's integer value to a position among the five addresses, so 2 gives
                // EmailAddress3. A value outside 0 to 4 throws IndexOutOfRangeException with the
                // field already changed but EmailTo untouched.
                CurrentSelectedEmailAddress = new[] { EmailAddress1, EmailAddress2, EmailAddress3, EmailAddress4, EmailAddress5 }[(int)value];
                GridEmailAddress = CurrentSelectedEmailAddress;
                OnPropertyChanged(nameof(SelectedEmailAddress));
            }
        }

        /// <summary>
        /// Raises no change notification of its own when the setter above changes it.
        /// </summary>
        public string CurrentSelectedEmailAddress { get; set; }

        public string GridEmailAddress
        {
            get => BusinessObject.EmailTo;
            set { BusinessObject.EmailTo = value; OnPropertyChanged(nameof(GridEmailAddress)); }
        }

        public string Subject
        {
            get => BusinessObject.EmailSubject;
            set { BusinessObject.EmailSubject = value; OnPropertyChanged(nameof(Subject)); }
        }

        public string Message
        {
            get => BusinessObject.EmailBody;
            set { BusinessObject.EmailBody = value; OnPropertyChanged(nameof(Message)); }
        }
    }
}
