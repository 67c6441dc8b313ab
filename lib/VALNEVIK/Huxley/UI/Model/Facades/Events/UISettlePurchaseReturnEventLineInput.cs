/*
 * Shows one open bill or order on a new debit settlement and carries what the user applies to it
 * onto a stored settlement line. The row keeps its own applied amounts. Each change copies them to
 * the line given by InjectNewPurchaseLine and asks the parent, given by InjectParentEvent, to put
 * that line on the event or take it off. The parent should be injected first: a line injected
 * without a parent gets its amounts but is not added until a later change reaches the parent.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An open bill or order of the supplier on a new debit settlement; what is applied to it is stored on the settlement's line for it.</summary>
    public class UISettlePurchaseReturnEventLineInput : IUISettlePurchaseReturnEventLine, IUISourcePurchaseObjectDiscountLine
    {
        private readonly IPurchaseRegisterSummary _purchase;
        private readonly IUIContext _context;
        private UISettlePurchaseReturnEvent _parent;
        private ISettlePurchaseReturnEventLineBase _line;
        private decimal _appliedAmount;
        private decimal _appliedAmountForeign;
        private IUIEntity _purchaseObject;

        public UISettlePurchaseReturnEventLineInput(IPurchaseRegisterSummary purchase, IUIContext context)
        {
            _purchase = purchase;
            _context = context;
        }

        public int PurchaseId => _purchase.Id;

        public string PurchaseNumber => _purchase.PurchaseNumber;

        public string SupplierInvoiceNumber => _purchase.SupplierInvoiceNumber;

        public PurchaseRegisterType LineType => _purchase.PurchaseType == PurchaseRegisterType.Order ? PurchaseRegisterType.PurchaseOrder : PurchaseRegisterType.PurchaseInvoice;

        public DateTime Date => _purchase.Date;

        public decimal TotalOwed => _purchase.BalanceDue;

        /// <summary>
        /// Same as TotalOwed for a foreign-currency purchase, 0 otherwise.
        /// </summary>
        public decimal TotalOwedForeign => _purchase.ForeignCurrencyCode != null ? _purchase.BalanceDue : 0;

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

        public decimal DiscountTaken { get; set; }

        public bool DiscountRequired => DiscountTaken != 0;

        /// <summary>
        /// Loaded through PurchaseObjects on first read, as an order when LineType is
        /// PurchaseOrder, then kept.
        /// </summary>
        public IUIEntity PurchaseObject => _purchaseObject ?? (_purchaseObject = PurchaseObjects.Load(_context, PurchaseId, LineType == PurchaseRegisterType.PurchaseOrder));

        public void ResetDiscount()
        {
            DiscountTaken = 0;
        }

        public void InjectParentEvent(UISettlePurchaseReturnEvent parent)
        {
            _parent = parent;
        }

        public void InjectNewPurchaseLine(ISettlePurchaseReturnEventLineBase line)
        {
            // Detaches the old line first so only the current line can stay on the event.
            _parent?.SetApplied(_line, false);
            _line = line;
            OnAppliedChanged();
        }

        private void OnAppliedChanged()
        {
            if (_line == null)
            {
                return;
            }
            _line.Amount.Value = AppliedAmount;
            // The foreign amount goes on the line only for a foreign-currency purchase; otherwise
            // it is cleared to null. The line counts as applied if either amount is nonzero, so 0
            // local with 20 foreign keeps it on.
            _line.AmountForeign = _purchase.ForeignCurrencyCode != null ? AppliedAmountForeign : (decimal?)null;
            _parent?.SetApplied(_line, AppliedAmount != 0 || AppliedAmountForeign != 0);
        }
    }
}
