/*
 * Shows a stored payment line applied to an invoice, taking its date, status, currency and balance
 * from the invoice the context resolves by SaleEventId. Every property repeats the lookup. A
 * missing invoice gives a MinValue date, a closed status and a null balance.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIReceivePaymentToSaleEventLine : UIReceivePaymentAppliedLine
    {
        private readonly IReceivePaymentToSaleEventLine _line;

        public UIReceivePaymentToSaleEventLine(IReceivePaymentToSaleEventLine line, IUIContext context) : base(line, context)
        {
            _line = line;
        }

        public int SaleEventId => _line.SaleEventId;

        public override int SaleId => _line.SaleEventId;

        public override SaleRegisterType LineType => SaleRegisterType.Sales;

        public override DateTime Date => Sale?.DateOccurred ?? DateTime.MinValue;

        public override SaleRegisterStatus StatusCode => Sale?.IsOpen == true ? SaleRegisterStatus.OpenInvoice : SaleRegisterStatus.ClosedInvoice;

        public override int? ForeignCurrencyId => Sale?.ForeignCurrencyId;

        /// <summary>
        /// The balance is amount plus effective tax less paid to date; for example, 100 + 10 − 30
        /// gives 80.
        /// </summary>
        protected override decimal? BalanceDue => Sale == null ? (decimal?)null : Sale.Amount.Value + Sale.EffectiveTaxAmount.Value - Sale.PaidToDate.Value;

        private ISaleEvent Sale
        {
            get
            {
                ISaleEvent sale;
                return Context.TryGetReferenceObject(SaleId, out sale) ? sale : null;
            }
        }
    }
}
