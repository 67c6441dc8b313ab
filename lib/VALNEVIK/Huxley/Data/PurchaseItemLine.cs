using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A stored order or quote line for an item, seen as an item line.</summary>
    public class PurchaseItemLine : IPurchaseOrderItemLine, IPurchaseQuoteItemLine
    {
        public PurchaseItemLine(PurchaseLine line)
        {
            Line = line;
        }

        public PurchaseLine Line { get; }
    }
}
