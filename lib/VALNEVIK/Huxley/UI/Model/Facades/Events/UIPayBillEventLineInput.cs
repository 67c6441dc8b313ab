/*
 * Shows one of the supplier's open bills or orders on a new payment, built from a
 * purchase-register summary. Entered amounts are kept on this object and copied to a posting line
 * that the parent payment injects. Every change rewrites that posting and asks the payment to put
 * it on or take it off, so only lines with a non-zero amount reach the stored payment. Status and
 * amount owed come from the summary. ForeignCurrencyId is always null here, so IsForeignPayment is
 * false and no foreign amount is written to the posting.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An open bill or order of the supplier on a new payment; what is applied to it is stored on the payment's line for it.</summary>
    public class UIPayBillEventLineInput : IUIPayBillEventLine, IUISourcePurchaseObjectDiscountLine
    {
        private readonly IPurchaseRegisterSummary _purchase;
        private readonly IUIContext _context;
        /// <summary>
        /// The owning payment; without it, changes reach only the posting line.
        /// </summary>
        private UIPayBillEvent _parent;
        /// <summary>
        /// The posting line that stores this line's amounts; null until InjectNewPurchaseLine runs.
        /// </summary>
        private IPayBillEventLineBase _line;
        private decimal _appliedAmount;
        private decimal _appliedAmountForeign;
        /// <summary>
        /// The purchase, loaded on first read and cached.
        /// </summary>
        private IUIEntity _purchaseObject;

        public UIPayBillEventLineInput(IPurchaseRegisterSummary purchase, IUIContext context)
        {
            _purchase = purchase;
            _context = context;
        }

        public int PurchaseId => _purchase.Id;

        public string PurchaseNumber => _purchase.PurchaseNumber;

        public string SupplierInvoiceNumber => _purchase.SupplierInvoiceNumber;

        /// <summary>
        /// Any purchase type other than an order is treated as a bill.
        /// </summary>
        public PurchaseRegisterType LineType => _purchase.PurchaseType == PurchaseRegisterType.Order ? PurchaseRegisterType.Order : PurchaseRegisterType.Bill;

        public DateTime Date => _purchase.Date;

        /// <summary>
        /// Example: a balance of 40 gives OpenBill, -5 gives CreditToReceive, 0 gives
        /// ReceivedInFull; an order is always Open.
        /// </summary>
        public PurchaseRegisterStatus StatusCode => LineType == PurchaseRegisterType.Order ? PurchaseRegisterStatus.Open : _purchase.BalanceDue > 0 ? PurchaseRegisterStatus.OpenBill : _purchase.BalanceDue < 0 ? PurchaseRegisterStatus.CreditToReceive : PurchaseRegisterStatus.ReceivedInFull;

        public string Status => StatusCode == PurchaseRegisterStatus.OpenBill ? Languages.Enum_PurchaseRegisterStatus_OpenBill : StatusCode.ToString();

        public int? ForeignCurrencyId => null;

        public string ForeignCurrencyCode => _purchase.ForeignCurrencyCode;

        public decimal? CurrencyExchangeRate => null;

        public bool IsForeignPayment => ForeignCurrencyId.HasValue;

        /// <summary>A bill owes its balance due; an order takes a deposit up to its total.</summary>
        public decimal? TotalOwed => LineType == PurchaseRegisterType.Order ? _purchase.Amount : _purchase.BalanceDue;

        /// <summary>
        /// Always null here, since IsForeignPayment is false.
        /// </summary>
        public decimal? TotalOwedForeign => IsForeignPayment ? TotalOwed : null;

        public decimal AppliedAmount
        {
            get { return _appliedAmount; }
            set { _appliedAmount = value; OnAppliedChanged(); }
        }

        public decimal AppliedAmountForeign
        {
            get { return _appliedAmountForeign; }
            set { _appliedAmountForeign = value; OnAppliedChanged(); }
        }

        public decimal DiscountAmount { get; set; }

        public decimal DiscountAmountForeign { get; set; }

        /// <summary>
        /// With IsForeignPayment false this is the local DiscountAmount.
        /// </summary>
        public decimal DiscountTaken => IsForeignPayment ? DiscountAmountForeign : DiscountAmount;

        public bool DiscountRequired => DiscountTaken != 0;

        /// <summary>
        /// PurchaseObjects.Load is asked only for an order or a bill, as LineType decides.
        /// </summary>
        public IUIEntity PurchaseObject => _purchaseObject ?? (_purchaseObject = PurchaseObjects.Load(_context, PurchaseId, LineType == PurchaseRegisterType.Order));

        public void ResetDiscount()
        {
            DiscountAmount = 0;
            DiscountAmountForeign = 0;
        }

        public void InjectParentEvent(UIPayBillEvent parent)
        {
            _parent = parent;
        }

        public void InjectNewPurchaseLine(IPayBillEventLineBase line)
        {
            // The old posting is taken off the payment first. On the first injection there is
            // none, and SetApplied ignores the null.
            _parent?.SetApplied(_line, false);
            _line = line;
            OnAppliedChanged();
        }

        private void OnAppliedChanged()
        {
            // Amounts entered before a posting exists stay on this object and are written once one
            // is injected.
            if (_line == null)
            {
                return;
            }
            _line.Amount.Value = AppliedAmount;
            _line.AmountForeign = IsForeignPayment ? AppliedAmountForeign : (decimal?)null;
            // Example: setting 0 after 50 takes the posting off the payment, and setting 50 again
            // puts it back on.
            _parent?.SetApplied(_line, AppliedAmount != 0 || AppliedAmountForeign != 0);
        }
    }
}
