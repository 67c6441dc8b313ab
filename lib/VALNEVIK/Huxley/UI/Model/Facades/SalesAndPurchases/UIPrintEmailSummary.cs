/*
 * Edits the e-mail settings of a transaction that is printed or e-mailed, over a summary that
 * carries five card addresses and the send-to address. Creating one with a summary fills a missing
 * send-to address with the first card address. Choosing an address sets GridEmailAddress, which
 * writes EmailTo. Typing into GridEmailAddress then overrides that choice without changing
 * SelectedEmailAddress. The subject and message map to EmailSubject and EmailBody.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>The e-mail part of a transaction to e-mail: the card's addresses, the one chosen (or typed in the list), its subject and message.</summary>
    public abstract class UIPrintEmailSummary<T> : UIObject<T> where T : class, IPrintEmailSummary
    {
        /// <summary>
        /// Held only here, not in the summary, so a new wrapper starts at the enum's default value
        /// whatever EmailTo holds.
        /// </summary>
        private EmailAddressNames _selectedEmailAddress;

        protected UIPrintEmailSummary()
        {
        }

        protected UIPrintEmailSummary(T summary) : base(summary)
        {
            // The parameterless constructor does not apply this default.
            summary.EmailTo = summary.EmailTo ?? summary.EmailAddress1;
        }

        public string EmailAddress1
        {
            get => BusinessObject.EmailAddress1;
            set { BusinessObject.EmailAddress1 = value; OnPropertyChanged(nameof(EmailAddress1)); }
        }

        public string EmailAddress2
        {
            get => BusinessObject.EmailAddress2;
            set { BusinessObject.EmailAddress2 = value; OnPropertyChanged(nameof(EmailAddress2)); }
        }

        public string EmailAddress3
        {
            get => BusinessObject.EmailAddress3;
            set { BusinessObject.EmailAddress3 = value; OnPropertyChanged(nameof(EmailAddress3)); }
        }

        public string EmailAddress4
        {
            get => BusinessObject.EmailAddress4;
            set { BusinessObject.EmailAddress4 = value; OnPropertyChanged(nameof(EmailAddress4)); }
        }

        public string EmailAddress5
        {
            get => BusinessObject.EmailAddress5;
            set { BusinessObject.EmailAddress5 = value; OnPropertyChanged(nameof(EmailAddress5)); }
        }

        /// <summary>Which of the card's addresses the transaction goes to; choosing one sends it there.</summary>
        public EmailAddressNames SelectedEmailAddress
        {
            get => _selectedEmailAddress;
            set
            {
                _selectedEmailAddress = value;
                // Indexes the five addresses by the enum's numeric value, so a value of 2 picks
                // EmailAddress3. A value outside 0 to 4 throws IndexOutOfRangeException. The
                // address is copied at the time of selection, so later edits to EmailAddressN do
                // not follow.
                GridEmailAddress = new[] { EmailAddress1, EmailAddress2, EmailAddress3, EmailAddress4, EmailAddress5 }[(int)value];
                OnPropertyChanged(nameof(SelectedEmailAddress));
            }
        }

        public string GridEmailAddress
        {
            // Reads and writes EmailTo, the address the transaction is actually sent to.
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
