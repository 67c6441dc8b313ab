/*
 * Presents a saved cash receipt event that prepared a bank deposit as read-only view data. The
 * outer class reads header values straight from the event, and builds the account wrapper and the
 * line array lazily, each on first read, then caches both. Each line wrapper resolves the business
 * event it displays. For a bank-deposit line it looks up the source event through the service that
 * matches the line's interface, and falls back to a placeholder or to the parent event when
 * nothing is found. A plain receipt line shows the parent event instead. Line properties then read
 * dates, memo, event id and payment method text from that resolved event, and only Amount from the
 * line itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using VALNEVIK.Huxley.UI.API.Base;

using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;

using VALNEVIK.Huxley.UI.Controllers.ControlParts;
using VALNEVIK.Huxley.UI.Model.Framework.GeneralUXControls;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using AU = VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Controllers
{
    /// <summary>
    /// Wraps one ICashReceiptEvent. The event and context are fixed at construction, while the
    /// account and the lines are filled in on demand and kept afterwards.
    /// </summary>
    public class UIDisplayReadOnlyPrepareBankDeposit
    {
        private readonly ICashReceiptEvent _businessObject;
        private readonly IUIContext _context;
        /// <summary>
        /// Null until Account first finds an AccountId on the event; from then on it holds the same
        /// wrapper for the life of this object.
        /// </summary>
        private UIAccount _account;
        /// <summary>
        /// Built on the first read of SelectedLineItems and returned unchanged after that, so lines
        /// added to or removed from the event later are not reflected.
        /// </summary>
        private UIDisplayReadOnlyPrepareBankDepositLine[] _lines;

        /// <summary>
        /// Only stores its arguments; no service is created and nothing is loaded until a lazy
        /// property is read.
        /// </summary>
        internal UIDisplayReadOnlyPrepareBankDeposit(ICashReceiptEvent businessObject, IUIContext context)
        {
            _businessObject = businessObject;
            _context = context;
        }

        public int BusinessEventId
        {
            get
            {
                return _businessObject.Id;
            }
        }

        public UIAccount Account
        {
            get
            {
                // When AccountId is null nothing is cached, so this check runs again and null is
                // returned on every read.
                if (_account == null)
                {
                    if (_businessObject.AccountId != null)
                    {
                        // The account is fetched by id from IAccountService, wrapped, and then
                        // given this object's context before it is cached.
                        var acc = _context.CreateService<IAccountService>().GetItemById(
                                _businessObject.AccountId.Value);

                        _account = new UIAccount(acc);
                        _account.SetContext(_context);
                    }
                }

                return _account;
            }
        }

        public decimal? AccountBalance
        {
            get
            {
                // This reads the Account property, so the account is loaded on first use and null
                // is returned only when the deposit has no account.
                return Account == null ? (decimal?)null : Account.CurrentBalance.Value;
            }
        }

        /// <summary>
        /// Returns the same value as DateOccurred; both read the event's occurrence date.
        /// </summary>
        public DateTime TransactionDate
        {
            get { return _businessObject.DateOccurred; }
        }

        public DateTime DateOccurred
        {
            get
            {
                return _businessObject.DateOccurred;
            }
        }

        public bool Is13Period
        {
            get { return _businessObject.DateOccurredIs13Period; }
        }

        public string EventId
        {
            get
            {
                return _businessObject.EventId;
            }
        }

        public string Memo
        {
            get { return _businessObject.Memo; }
        }

        public UIDisplayReadOnlyPrepareBankDepositLine[] SelectedLineItems
        {
            get
            {
                if (_lines == null)
                {
                    // The array is sized to every line of the event. Bank-deposit lines fill the
                    // first slots and plain receipt lines follow them, while lines of neither kind
                    // leave trailing entries null. For example, 3 deposit lines and 1 receipt line
                    // fill indexes 0 to 2 and then 3.
                    _lines = new UIDisplayReadOnlyPrepareBankDepositLine[_businessObject.Lines.Count];
                    int count = 0;
                    
                    foreach (ICashReceiptEventBankDepositLine line in _businessObject.Lines.OfType<ICashReceiptEventBankDepositLine>())
                    {
                        if (line is ICashReceiptEventBankDepositLine)
                        {
                            _lines[count] = new UIDisplayReadOnlyPrepareBankDepositLine(line as ICashReceiptEventBankDepositLine, _businessObject, this._context);
                        }
                        count++;
                    }
                    foreach (ICashReceiptEventLine line in _businessObject.Lines.OfType<ICashReceiptEventLine>())
                    {
                        _lines[count] = new UIDisplayReadOnlyPrepareBankDepositLine(line as ICashReceiptEventLine, _businessObject, this._context);
                        count++;
                    }
                }
                return _lines;
            }
        }

        /// <summary>
        /// One displayed line. The resolved event in _be supplies the date, memo, event id and
        /// payment text, while Amount comes from the line.
        /// </summary>
        public class UIDisplayReadOnlyPrepareBankDepositLine
        {
            private  readonly IUIContext _context;
            readonly ICashReceiptEventLineBase _line;
            /// <summary>
            /// Id of the resolved event. It is set only by the bank-deposit constructor and by
            /// InjectNewBusinessEvent, so it stays 0 for plain receipt lines.
            /// </summary>
            int _businessEventId;
            /// <summary>
            /// True for lines built from a bank-deposit line or given an injected event, and false
            /// for plain receipt lines; exposed as DepositCheckState.
            /// </summary>
            bool _check;
            IBusinessEventBase _be;
            /// <summary>
            /// Cache for PaymentMethodText. Null means the text is not computed yet, while an empty
            /// string is a computed result.
            /// </summary>
            string _pmText;

            /// <summary>
            /// Tries each source-event interface in turn and keeps the first lookup that returns an
            /// event. A service is created only when the line's type matches. A lookup that returns
            /// null lets the later checks run, and if none succeeds the fallback below is used.
            /// </summary>
            internal UIDisplayReadOnlyPrepareBankDepositLine(ICashReceiptEventBankDepositLine line, ICashReceiptEvent parent, IUIContext context)
            {
                this._context = context;

                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromCashPaymentLine)
                    {
                        ICashPaymentService be = context.CreateService<ICashPaymentService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromCashPaymentLine).CashPaymentEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromCashReceiptLine)
                    {
                        ICashReceiptService be = context.CreateService<ICashReceiptService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromCashReceiptLine).CashReceiptEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromGeneralAccountingLine)
                    {
                        IGeneralAccountingService be = context.CreateService<IGeneralAccountingService>();
                        _be = be.GetItemById(((ICashReceiptEventBankDepositFromGeneralAccountingLine)line).GeneralAccountingEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromInventoryAdjustmentLine)
                    {
                        IInventoryAdjustmentEventService be = context.CreateService<IInventoryAdjustmentEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromInventoryAdjustmentLine).InventoryAdjustmentEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromPayRefundLine)
                    {
                        IPayRefundEventService be = context.CreateService<IPayRefundEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromPayRefundLine).PayRefundEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromPayBillLine)
                    {
                        IPayBillEventService be = context.CreateService<IPayBillEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromPayBillLine).PayBillEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromPurchaseLine)
                    {
                        IPurchaseEventService be = context.CreateService<IPurchaseEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromPurchaseLine).PurchaseEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromReceivePaymentLine)
                    {
                        IReceivePaymentEventService be = context.CreateService<IReceivePaymentEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromReceivePaymentLine).ReceivePaymentEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromSaleLine)
                    {
                        ISaleEventService be = context.CreateService<ISaleEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromSaleLine).SaleEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromCashPaymentLine)
                    {
                        ICashPaymentService be = context.CreateService<ICashPaymentService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromCashPaymentLine).CashPaymentEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromReceiveRefundLine)
                    {
                        IReceiveRefundEventService be = context.CreateService<IReceiveRefundEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromReceiveRefundLine).ReceiveRefundEventId);
                    }
                }
                if (_be == null)
                {
                    if (line is ICashReceiptEventBankDepositFromTransferMoneyLine)
                    {
                        ITransferMoneyEventService be = context.CreateService<ITransferMoneyEventService>();
                        _be = be.GetItemById((line as ICashReceiptEventBankDepositFromTransferMoneyLine).TransferMoneyEventId);
                    }
                }
                // Reached when no interface matched or the matching service returned nothing. The
                // placeholder has Id -1, which the date properties treat as having no date.
                if (_be == null)
                {
                    //Hey, seems we have a missing business event, lets not break and return an empty event if this is a non reversal, as we cant get details of purged events
                    if (parent.IsReversal == false)
                    {
                        _be = new UIPurgedBusinessEventDummy();
                    }
                    else
                    {//Hey, seems we have a missing business event, but its a reversal and the positive wasnt found, pick parent as a fallback.
                        _be = parent;
                    }
                }

                // For the reversal fallback this is the parent deposit's own id, and for the
                // placeholder it is -1.
                this._businessEventId = _be.Id;
                this._line = line;

                this._check = true;
            }

            /// <summary>
            /// A plain receipt line has no source event, so the parent deposit is shown in its
            /// place and the line starts unchecked.
            /// </summary>
            internal UIDisplayReadOnlyPrepareBankDepositLine(ICashReceiptEventLine line, ICashReceiptEvent parentEvent, IUIContext context)
            {
                this._context = context;
                this._be = parentEvent;
                this._line = line;
                this._check = false;
            }

            internal IBusinessEventBase BusinessEvent
            {
                get
                {
                    return _be;
                }
            }

            public int BusinessEventId
            {
                get
                {
                    return _businessEventId;
                }
            }

            public DateTime? TransactionDate
            {
                get
                {
                    // An Id of -1 marks the purged placeholder, whose date is left unset here, so
                    // null is returned instead of a meaningless date. Any other event returns its
                    // occurrence date.
                    return _be.Id != -1 ? Convert.ToDateTime(_be.DateOccurred) : (DateTime?)null;
                }
            }

            public string Memo
            {
                get
                {
                    return _be.Memo;
                }
            }

            public DateTime? DateOccurred
            {
                get
                {
                    // Follows the same rule and gives the same result as TransactionDate.
                    return _be.Id != -1 ? Convert.ToDateTime(_be.DateOccurred) : (DateTime?)null;
                }
            }

            public string PaymentMethodText
            {
                get
                {
                    // The text is computed once and cached. For a cash receipt, receive payment or
                    // receive refund event, the description of the payment method named in its
                    // banking details is looked up. Missing banking details or any other event
                    // type give an empty string. A plain receipt line resolves to the parent
                    // deposit, so it shows the deposit's own payment method.
                    if (_pmText == null && _be is ICashReceiptEvent)
                    {
                        var crBe = _be as ICashReceiptEvent;
                        if (crBe.PaymentBankingDetails != null)
                        {
                            IPaymentMethodService service = _context.CreateService<IPaymentMethodService>();
                            _pmText = service.GetItemById(crBe.PaymentBankingDetails.PaymentMethodId).Description;
                        }
                        else
                        {
                            _pmText = "";
                        }
                    }
                    if (_pmText == null && _be is IReceivePaymentEvent)
                    {
                        var rpBe = _be as IReceivePaymentEvent;
                        if (rpBe.PaymentBankingDetails != null)
                        {
                            IPaymentMethodService service = _context.CreateService<IPaymentMethodService>();
                            _pmText = service.GetItemById(rpBe.PaymentBankingDetails.PaymentMethodId).Description;
                        }
                        else
                        {
                            _pmText = "";
                        }
                    }
                    if (_pmText == null && _be is IReceiveRefundEvent)
                    {
                        var rrBe = _be as IReceiveRefundEvent;
                        if (rrBe.PaymentBankingDetails != null)
                        {
                            IPaymentMethodService service = _context.CreateService<IPaymentMethodService>();
                            _pmText = service.GetItemById(rrBe.PaymentBankingDetails.PaymentMethodId).Description;
                        }
                        else
                        {
                            _pmText = "";
                        }
                    }
                    else if (_pmText == null)
                    {
                        _pmText = "";
                    }

                    return _pmText;
                }
            }

            public string EventId
            {
                get
                {
                    return _be.EventId;
                }
            }

            /// <summary>
            /// The only value read from the line itself; everything else comes from the resolved
            /// event.
            /// </summary>
            public decimal Amount
            {
                get
                {
                    return _line.Amount;
                }
            }

            public bool DepositCheckState
            {
                get { return _check; }
            }

            /// <summary>
            /// Replaces the displayed event, refreshes the cached id from it and marks the line
            /// checked. _pmText is not cleared, so payment text that was already read stays as it
            /// was.
            /// </summary>
            internal void InjectNewBusinessEvent(IBusinessEventBase businessEvent)
            {
                _be = businessEvent;
                _businessEventId = _be.Id;

                _check = true;
            }

            /// <summary>
            /// This is used when a business event has been purged from the system. 
            /// This is not the entity that is referenced by the the transaction as this is no longer available, 
            /// it is simply something that will be read from the client
            /// </summary>
            internal class UIPurgedBusinessEventDummy : IBusinessEventBase
            {
                public UIPurgedBusinessEventDummy()
                {
                    if (ObjectPropertyChanged != null)
                    {
                        ObjectPropertyChanged(null, new PropertyChangedEventArgs(""));
                    }
                }

                #region Members

                /// <summary>
                /// Fixed values are returned for the members the line wrapper reads or that are
                /// safe to show: an empty memo, a null category, Id -1, EventId PURGED and type
                /// None. Writes to these members are ignored, and most other members throw
                /// NotSupportedException, so only these members may be used on a placeholder.
                /// </summary>
                public ulong RowVersion
                {
                    get { throw new NotSupportedException(); }
                }

                public Guid? UID
                {
                    get { throw new NotSupportedException(); }
                    set { throw new NotSupportedException(); }
                }

                public string Memo
                {
                    get
                    {
                        return "";
                    }
                    set
                    {
                        
                    }
                }

                public int? CategoryId
                {
                    get { return null; }
                    set {}
                }

                /// <summary>
                /// Keeps whatever value is assigned, with a default of DateTime.MinValue. The line
                /// wrapper does not read it, because Id is -1.
                /// </summary>
                public DateTime DateOccurred { get; set; }

                public string EventId
                {
                    get { return "PURGED"; }
                    set { }
                }

                public int? ReversalBusinessEventId
                {
                    get { throw new NotSupportedException(); }
                    set { throw new NotSupportedException(); }
                }

                public int? ConnectedBusinessEventId
                {
                    get { throw new NotSupportedException(); }
                    set { throw new NotSupportedException(); }
                }

                public BusinessEventOfType BusinessEventType
                {
                    get { return BusinessEventOfType.None; }
                }

                public IDictionary<string, PropertyObject> Properties
                {
                    get { throw new NotSupportedException(); }
                }

                public bool IsReversal
                {
                    get { throw new NotSupportedException(); }
                }

                public int? ForeignCurrencyId
                {
                    get { throw new NotSupportedException(); }
                    set { throw new NotSupportedException(); }
                }

                public string ForeignCurrencyCode { get; set; }

                public decimal? CurrencyExchangeRate
                {
                    get { throw new NotSupportedException(); }
                    set { throw new NotSupportedException(); }
                }

                public Guid? LifecycleUID { get; set; }

                #endregion
                #region IDomainObject Members

                /// <summary>
                /// -1 is the marker the line wrapper checks to tell a placeholder from a real
                /// event, and the setter discards any value written.
                /// </summary>
                public int Id
                {
                    get
                    {
                        return -1;
                    }
                    set { }
                }

                public bool IsNew
                {
                    get { throw new NotSupportedException(); }
                }

                public ObjectState ObjectState
                {
                    get { throw new NotSupportedException(); }
                }

                public bool Equals(IDomainObject other)
                {
                    throw new NotSupportedException();
                }

                #endregion
                #region INotifyObjectPropertyChanged Members

                public event PropertyChangedEventHandler ObjectPropertyChanged;

                #endregion

                public byte[] ChangeCtr
                {
                    get
                    {
                        throw new NotSupportedException();
                    }
                    set
                    {
                        throw new NotSupportedException();
                    }
                }
            }
        }
    }
}
