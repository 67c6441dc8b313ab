using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>
    /// A sale to e-mail: ticked to send it, to the card address chosen (or one typed in the list),
    /// with its subject and message.
    /// </summary>
    public class UIPrintInvoicesEmailSummary : UIPrintEmailSummary<IPrintInvoicesEmailSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintInvoicesEmailSummary()
        {
        }

        public UIPrintInvoicesEmailSummary(IPrintInvoicesEmailSummary summary) : base(summary)
        {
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

        public string InvoiceNumber => BusinessObject.InvoiceNumber;

        public DateTime Date => BusinessObject.Date;

        public string CustomerName => BusinessObject.CustomerName;

        public decimal Amount => BusinessObject.Amount;

        public string InvoiceStatus => BusinessObject.InvoiceStatus;

        public int OnlinePaymentMethod => BusinessObject.OnlinePaymentMethod;

        /// <summary>Only a sale with an address to send it to is sent.</summary>
        public bool CanPerformSave => !string.IsNullOrWhiteSpace(GridEmailAddress);
    }
}
