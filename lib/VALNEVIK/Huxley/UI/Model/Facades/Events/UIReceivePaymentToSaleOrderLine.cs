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

        protected override ISaleEvent Sale => null;
    }
}
