using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An item line of an order, as received: the units received are entered against the units ordered.</summary>
    public class UIPurchaseOrderReceiveItemEventLine : UIPurchaseOrderItemLine
    {
        public UIPurchaseOrderReceiveItemEventLine(IPurchaseOrderItemLine line) : base(line)
        {
            CalculateAmount();
        }

        /// <summary>The line's amount and tax are of the units received.</summary>
        protected override decimal AmountUnits => ReceiveUnitCount;

        /// <summary>The units of the line received; the line's amount is what they come to.</summary>
        public decimal ReceiveUnitCount
        {
            get { return base.BusinessObject.Received; }
            set
            {
                base.BusinessObject.Received = value;
                CalculateAmount();
                OnPropertyChanged(nameof(ReceiveUnitCount));
            }
        }

        public new decimal Quantity => ReceiveUnitCount;
    }
}
