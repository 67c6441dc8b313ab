/*
 * Presents one find-transactions result row with debit and credit columns, passing each value
 * straight through from the wrapped IFindTransactionDebitCredit. The date may be null here.
 * HasAttachments is the one value held on this object; it starts false and raises a property
 * change when set.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    public class UIFindTransactionDebitCreditSummary : UIObject<IFindTransactionDebitCredit>
    {
        private bool _hasAttachments;

        public UIFindTransactionDebitCreditSummary()
        {
        }

        public UIFindTransactionDebitCreditSummary(IFindTransactionDebitCredit row) : base(row)
        {
        }

        public string Src => BusinessObject.Src;

        public string IdNumber => BusinessObject.IdNumber;

        public DateTime? Date => BusinessObject.Date;

        public string Memo => BusinessObject.Memo;

        public string Payee => BusinessObject.Payee;

        public decimal Debit => BusinessObject.Debit;

        public decimal Credit => BusinessObject.Credit;

        public bool IsVoid => BusinessObject.IsVoid;

        public bool IsPeriod13 => BusinessObject.IsPeriod13;

        public bool HasAttachments
        {
            get { return _hasAttachments; }
            set { _hasAttachments = value; OnPropertyChanged(nameof(HasAttachments)); }
        }
    }
}
