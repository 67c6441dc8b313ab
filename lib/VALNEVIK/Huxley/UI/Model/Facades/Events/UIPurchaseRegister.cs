/*
 * Presents one row of the purchase register. Almost every property reads straight from the wrapped
 * IPurchaseRegisterSummary and cannot be set. HasAttachedDocuments is the exception: it is held
 * here, set from outside, and its setter calls OnPropertyChanged.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPurchaseRegister : UIObject<IPurchaseRegisterSummary>, IUIPurchaseRegister
    {
        /// <summary>
        /// This value is not part of the summary. It stays false until a caller sets it after
        /// wrapping the row.
        /// </summary>
        private bool _hasAttachedDocuments;

        public UIPurchaseRegister()
        {
        }

        public UIPurchaseRegister(IPurchaseRegisterSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        /// <summary>
        /// Gives the enum member's name, for example Bill. A value with no named member comes out
        /// as its number.
        /// </summary>
        public string PurchaseType => BusinessObject.PurchaseType == PurchaseRegisterType.Bill ? nameof(PurchaseRegisterType.Bill) : BusinessObject.PurchaseType.ToString();
        public PurchaseRegisterType Type => BusinessObject.PurchaseType;
        public int? CardId => BusinessObject.CardId;
        public string PurchaseNumber => BusinessObject.PurchaseNumber;
        public string SupplierInvoiceNumber => BusinessObject.SupplierInvoiceNumber;
        public DateTime Date => BusinessObject.Date;
        /// <summary>
        /// Same value as Date, offered under a second name.
        /// </summary>
        public DateTime DateOccurred => Date;
        public string SupplierName => BusinessObject.SupplierName;
        public decimal Amount => BusinessObject.Amount;
        public decimal BalanceDue => BusinessObject.BalanceDue;
        public PurchaseRegisterStatus Status => BusinessObject.Status;
        public string ForeignCurrencyCode => BusinessObject.ForeignCurrencyCode;
        public string Memo => BusinessObject.Memo;

        public bool HasAttachedDocuments
        {
            get { return _hasAttachedDocuments; }
            set { _hasAttachedDocuments = value; OnPropertyChanged(nameof(HasAttachedDocuments)); }
        }
    }
}
