using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A stored purchase line for an item, seen as an item line.</summary>
    public class PurchaseItemLine : IPurchaseEventItemLine, IPurchaseOrderItemLine, IPurchaseQuoteItemLine
    {
        public PurchaseItemLine(PurchaseLine line)
        {
            Line = line;
        }

        public PurchaseLine Line { get; }
    }
}
