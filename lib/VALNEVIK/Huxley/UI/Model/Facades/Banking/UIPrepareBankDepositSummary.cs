/*
 * Wraps one pending-deposit summary row. It adds a tick that lives only in this UI object and a
 * deposit line model that is built on first use. The first read of LinkedCashReceiptLine fills the
 * business object's deposit line with the undeposited funds account id and the row amount, wraps
 * that line, and gives it this object's context. Later reads return that same instance.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A row of money waiting to be deposited; ticking it puts its deposit line in the deposit.</summary>
    public class UIPrepareBankDepositSummary : UIObject<IPrepareBankDepositSummary>
    {
        /// <summary>
        /// Kept on this wrapper rather than on the business object, so a newly built wrapper always
        /// starts unticked.
        /// </summary>
        private bool _depositCheckState;
        private UICashReceiptEventBankDepositLine _linkedCashReceiptLine;

        public UIPrepareBankDepositSummary(IPrepareBankDepositSummary businessObject) : base(businessObject)
        {
        }

        public bool DepositCheckState
        {
            get { return _depositCheckState; }
            set
            {
                _depositCheckState = value;
                OnPropertyChanged(nameof(DepositCheckState));
            }
        }

        public DateTime DateOccurred => BusinessObject.DateOccurred;
        public string EventId => BusinessObject.EventId;
        public string Memo => BusinessObject.Memo;
        public string PaymentMethod => BusinessObject.PaymentMethod;
        public decimal Amount => BusinessObject.Amount;

        /// <summary>The deposit line that takes this money out of the undeposited funds account.</summary>
        public UICashReceiptEventBankDepositLine LinkedCashReceiptLine
        {
            get
            {
                // Built only on the first read, so the account id and amount are copied into the
                // line once and never refreshed by this getter.
                if (_linkedCashReceiptLine == null)
                {
                    var line = BusinessObject.DepositLine;
                    line.AccountId = BusinessObject.UndepositedFundsAccountId;
                    line.Amount = BusinessObject.Amount;
                    _linkedCashReceiptLine = new UICashReceiptEventBankDepositLine(line);
                    // The line receives the context held at the moment of first read. A context
                    // set on this summary afterwards is not passed on by this getter.
                    _linkedCashReceiptLine.SetContext(Context);
                }
                return _linkedCashReceiptLine;
            }
        }
    }
}
