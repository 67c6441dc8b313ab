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

        protected override ISaleEvent Sale
        {
            get
            {
                ISaleEvent sale;
                return Context.TryGetReferenceObject(SaleId, out sale) ? sale : null;
            }
        }
    }
}
