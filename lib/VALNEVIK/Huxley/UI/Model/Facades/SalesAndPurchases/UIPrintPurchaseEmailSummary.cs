using System;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>
    /// A bill, order or quote to e-mail: ticked to send it, to the card address chosen (or one typed in the list),
    /// with its subject and message.
    /// </summary>
    public class UIPrintPurchaseEmailSummary : UIObject<IPrintPurchasesEmailSummary>, IUICheckable
    {
        private bool _checked;
        private EmailAddressNames _selectedEmailAddress;

        public UIPrintPurchaseEmailSummary()
        {
        }

        public UIPrintPurchaseEmailSummary(IPrintPurchasesEmailSummary summary) : base(summary)
        {
            summary.EmailTo = summary.EmailTo ?? summary.EmailAddress1;
        }

        public bool Checked
        {
            get => _checked;
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public bool ReadOnly { get; set; }

        public int Id => BusinessObject.Id;

        public int CardId => BusinessObject.CardId;

        public Guid Uid => BusinessObject.Uid;

        public PrintSource Type => BusinessObject.Type;

        public string PurchaseNumber => BusinessObject.PurchaseNumber;

        public DateTime Date => BusinessObject.Date;

        public string SupplierName => BusinessObject.SupplierName;

        public decimal Amount => BusinessObject.Amount;

        /// <summary>Only a purchase with an address to send it to is sent.</summary>
        public bool CanPerformSave => !string.IsNullOrWhiteSpace(GridEmailAddress);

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

        /// <summary>Which of the card's addresses the purchase goes to; choosing one sends it there.</summary>
        public EmailAddressNames SelectedEmailAddress
        {
            get => _selectedEmailAddress;
            set
            {
                _selectedEmailAddress = value;
                GridEmailAddress = new[] { EmailAddress1, EmailAddress2, EmailAddress3, EmailAddress4, EmailAddress5 }[(int)value];
                OnPropertyChanged(nameof(SelectedEmailAddress));
            }
        }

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
