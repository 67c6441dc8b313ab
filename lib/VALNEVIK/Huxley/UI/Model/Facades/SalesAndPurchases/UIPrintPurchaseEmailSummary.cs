using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>
    /// A bill, order or quote to e-mail: ticked to send it, to the card address chosen (or one typed in the list),
    /// with its subject and message.
    /// </summary>
    public class UIPrintPurchaseEmailSummary : UIPrintEmailSummary<IPrintPurchasesEmailSummary>, IUICheckable
    {
        private bool _checked;

        public UIPrintPurchaseEmailSummary()
        {
        }

        public UIPrintPurchaseEmailSummary(IPrintPurchasesEmailSummary summary) : base(summary)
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

        public string PurchaseNumber => BusinessObject.PurchaseNumber;

        public DateTime Date => BusinessObject.Date;

        public string SupplierName => BusinessObject.SupplierName;

        public decimal Amount => BusinessObject.Amount;

        /// <summary>Only a purchase with an address to send it to is sent.</summary>
        public bool CanPerformSave => !string.IsNullOrWhiteSpace(GridEmailAddress);
    }
}
