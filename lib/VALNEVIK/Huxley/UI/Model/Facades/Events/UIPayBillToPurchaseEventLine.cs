/*
 * Wraps a stored payment line against a bill. Each time they are asked for, the bill's date and
 * balance are read from the context by the line's purchase event id.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPayBillToPurchaseEventLine : UIPayBillAppliedLine
    {
        private readonly IPayBillToPurchaseEventLine _line;

        public UIPayBillToPurchaseEventLine(IPayBillToPurchaseEventLine line, IUIContext context) : base(line, context)
        {
            _line = line;
        }

        public override int PurchaseId => _line.PurchaseEventId;

        public override PurchaseRegisterType LineType => PurchaseRegisterType.Bill;

        /// <summary>
        /// Reads DateTime.MinValue when the bill is not found.
        /// </summary>
        public override DateTime Date => Bill?.DateOccurred ?? DateTime.MinValue;

        /// <summary>
        /// Example: a total of 200 with 150 paid to date gives a balance of 50; a bill that is not
        /// found gives 0.
        /// </summary>
        protected override decimal BalanceDue => Bill == null ? 0 : Bill.TotalAmount - Bill.PaidToDate.Value;

        private IPurchaseEvent Bill
        {
            get
            {
                IPurchaseEvent bill;
                return Context.TryGetReferenceObject(PurchaseId, out bill) ? bill : null;
            }
        }
    }
}
