/*
 * Wraps a sale register summary as one invoice or order that a payment or credit can be applied
 * to. It exposes the summary's figures and holds the user's applied and discount amounts. Setting
 * either applied amount calls OnAppliedChanged so subclasses can copy it to a stored line. The
 * full invoice or order is loaded lazily through the context on the first read of SaleObject.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// One of a customer's open invoices or orders as a line of a payment or credit being
    /// entered: its balance due, and the amount and discount applied to it.
    /// </summary>
    public abstract class UISaleApplicationLine : IUISourceSaleObjectDiscountLine
    {
        private readonly ISaleRegisterSummary _sale;
        private readonly IUIContext _context;
        private decimal _appliedAmount;
        private decimal _appliedAmountForeign;
        private IUIEntity _saleObject;

        protected UISaleApplicationLine(ISaleRegisterSummary sale, IUIContext context)
        {
            _sale = sale;
            _context = context;
        }

        public int SaleId => _sale.Id;

        public Guid SaleUid => _sale.Uid;

        public string InvoiceNumber => _sale.InvoiceNumber;

        /// <summary>
        /// Every status except Order maps to Sales, so SaleObject looks up an invoice for all of
        /// them.
        /// </summary>
        public SaleRegisterType LineType => _sale.Status == SaleRegisterStatus.Order ? SaleRegisterType.Order : SaleRegisterType.Sales;

        public DateTime Date => _sale.Date;

        public SaleRegisterStatus StatusCode => _sale.Status;

        public string Status => _sale.Status.GetLocalisedText(_context.ProductProfile);

        public int? ForeignCurrencyId => _sale.ForeignCurrencyId;

        protected decimal BalanceDue => _sale.BalanceDue;

        public decimal AppliedAmount
        {
            get { return _appliedAmount; }
            // The hook runs on every set, even when the value does not change, so subclasses see
            // repeated calls.
            set { _appliedAmount = value; OnAppliedChanged(); }
        }

        public decimal AppliedAmountForeign
        {
            get { return _appliedAmountForeign; }
            set { _appliedAmountForeign = value; OnAppliedChanged(); }
        }

        public decimal DiscountAmount { get; set; }

        public decimal DiscountAmountForeign { get; set; }

        public bool DiscountRequired => DiscountGiven != 0;

        /// <summary>
        /// A foreign-currency sale uses only the foreign discount; for example, DiscountAmount 5
        /// with DiscountAmountForeign 0 gives 0, and DiscountRequired is then false.
        /// </summary>
        public decimal DiscountGiven => ForeignCurrencyId.HasValue ? DiscountAmountForeign : DiscountAmount;

        public IUIEntity SaleObject
        {
            get
            {
                // A built wrapper is cached. A failed lookup leaves null, so the lookup runs again
                // on the next read.
                if (_saleObject == null)
                {
                    if (LineType == SaleRegisterType.Order)
                    {
                        ISaleOrder order;
                        _saleObject = _context.TryGetReferenceObject(SaleId, out order) ? new UISaleOrder(order) : null;
                    }
                    else
                    {
                        ISaleEvent sale;
                        _saleObject = _context.TryGetReferenceObject(SaleId, out sale) ? new UISaleEvent(sale) : null;
                    }
                    _saleObject?.SetContext(_context);
                }
                return _saleObject;
            }
        }

        public void ResetDiscount()
        {
            // Both currencies are cleared so that DiscountGiven returns 0 whichever currency the
            // sale uses.
            DiscountAmount = 0;
            DiscountAmountForeign = 0;
        }

        /// <summary>Carries the applied amounts to the line the payment or credit stores.</summary>
        protected abstract void OnAppliedChanged();
    }
}
