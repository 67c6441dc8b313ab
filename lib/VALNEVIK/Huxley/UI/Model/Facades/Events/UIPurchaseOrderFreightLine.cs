using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The freight charged on an order, on its freight account.</summary>
    public class UIPurchaseOrderFreightLine : UIPurchaseOrderLine
    {
        public UIPurchaseOrderFreightLine(IPurchaseOrderFreightLine line) : base(line)
        {
        }

        public new IPurchaseOrderFreightLine BusinessObject => (IPurchaseOrderFreightLine)base.BusinessObject;
    }
}
