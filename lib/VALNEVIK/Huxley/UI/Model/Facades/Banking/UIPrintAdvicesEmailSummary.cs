/*
 * Wraps one remittance advice row for the e-mail list. It adds a tick, a read-only flag, subject
 * and message text, and a choice among the payee's five stored addresses. GridEmailAddress falls
 * back to CurrentSelectedEmailAddress, which in turn falls back to the address picked by
 * SelectedEmailAddress. A value set explicitly at either level therefore overrides everything
 * beneath it.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A remittance advice to e-mail: the address shown in the list (the payee's first, or the one chosen), subject and message.</summary>
    public class UIPrintAdvicesEmailSummary : UIObject<IPrintAdvicesEmailSummary>, IUICheckable
    {
        private bool _checked;
        private string _gridEmailAddress;
        private string _currentSelectedEmailAddress;

        public UIPrintAdvicesEmailSummary()
        {
        }

        public UIPrintAdvicesEmailSummary(IPrintAdvicesEmailSummary summary) : base(summary)
        {
            // Copied once at construction into a settable property, so later edits stay on this
            // wrapper and are not written to the business object.
            RemittanceStatusDefaultEmail = summary.RemittanceStatusDefaultEmail;
        }

        public bool Checked
        {
            get => _checked;
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;
        public int CardId => BusinessObject.CardId;
        public Guid? Uid => BusinessObject.Uid;
        public string ChequeNumber => BusinessObject.ChequeNumber;
        public DateTime Date => BusinessObject.Date;
        public string Payee => BusinessObject.Payee;
        public decimal Amount => BusinessObject.Amount;
        public string EmailAddress1 => BusinessObject.EmailAddress1;
        public string EmailAddress2 => BusinessObject.EmailAddress2;
        public string EmailAddress3 => BusinessObject.EmailAddress3;
        public string EmailAddress4 => BusinessObject.EmailAddress4;
        public string EmailAddress5 => BusinessObject.EmailAddress5;

        /// <summary>The e-mail address the payee's payment details give for remittances.</summary>
        public string RemittanceStatusDefaultEmail { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Zero-based index into EmailAddress1 to EmailAddress5; values outside 0 to 4 are clamped
        /// when the address is read.
        /// </summary>
        public int SelectedEmailAddress { get; set; }

        /// <summary>The payee's address of the chosen number (the first when none was chosen).</summary>
        public string CurrentSelectedEmailAddress
        {
            // Example: SelectedEmailAddress 7 clamps to 4 and gives EmailAddress5, and -2 clamps
            // to 0 and gives EmailAddress1. The array is rebuilt on every read, so it always
            // reflects the business object's current addresses.
            get { return _currentSelectedEmailAddress ?? new[] { EmailAddress1, EmailAddress2, EmailAddress3, EmailAddress4, EmailAddress5 }[Math.Max(0, Math.Min(SelectedEmailAddress, 4))]; }
            set { _currentSelectedEmailAddress = value; }
        }

        public string GridEmailAddress
        {
            // Null here means the grid follows CurrentSelectedEmailAddress. Once a value is set,
            // later changes to the selected address no longer show in the grid.
            get { return _gridEmailAddress ?? CurrentSelectedEmailAddress; }
            set { _gridEmailAddress = value; OnPropertyChanged(nameof(GridEmailAddress)); }
        }
    }
}
