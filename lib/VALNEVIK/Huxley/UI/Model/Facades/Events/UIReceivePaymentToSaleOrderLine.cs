/*
 * Shows a stored payment line applied to a sale order, resolving the order through the context by
 * SaleOrderId on every read. Orders always report Order status and no foreign currency. A missing
 * order gives a MinValue date and a null balance.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIReceivePaymentToSaleOrderLine : UIReceivePaymentAppliedLine
    {
        private readonly IReceivePaymentToSaleOrderLine _line;

        public UIReceivePaymentToSaleOrderLine(IReceivePaymentToSaleOrderLine line, IUIContext context) : base(line, context)
        {
            _line = line;
        }

        public override int SaleId => _line.SaleOrderId;

        public override SaleRegisterType LineType => SaleRegisterType.Order;

        public override DateTime Date => Order?.DateOccurred ?? DateTime.MinValue;

        public override SaleRegisterStatus StatusCode => SaleRegisterStatus.Order;

        public override int? ForeignCurrencyId => null;

        /// <summary>
        /// The order supplies its own balance, which is not computed from parts as for invoices.
        /// </summary>
        protected override decimal? BalanceDue => Order?.BalanceDue;

        private ISaleOrder Order
        {
            get
            {
                ISaleOrder order;
                return Context.TryGetReferenceObject(SaleId, out order) ? order : null;
            }
        }
    }
}
