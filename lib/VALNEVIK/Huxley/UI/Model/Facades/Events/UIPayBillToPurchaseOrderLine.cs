/*
 * Wraps a stored payment line against a purchase order. Its date is read from the context by the
 * order id, and its balance is always 0, so its status is always Open.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPayBillToPurchaseOrderLine : UIPayBillAppliedLine
    {
        private readonly IPayBillToPurchaseOrderLine _line;

        public UIPayBillToPurchaseOrderLine(IPayBillToPurchaseOrderLine line, IUIContext context) : base(line, context)
        {
            _line = line;
        }

        public override int PurchaseId => _line.PurchaseOrderId;

        public override PurchaseRegisterType LineType => PurchaseRegisterType.Order;

        /// <summary>
        /// Reads DateTime.MinValue when the order is not found.
        /// </summary>
        public override DateTime Date => Order?.DateOccurred ?? DateTime.MinValue;

        /// <summary>
        /// With a zero balance, TotalOwed equals the amount this line applied.
        /// </summary>
        protected override decimal BalanceDue => 0;

        private IPurchaseOrder Order
        {
            get
            {
                IPurchaseOrder order;
                return Context.TryGetReferenceObject(PurchaseId, out order) ? order : null;
            }
        }
    }
}
