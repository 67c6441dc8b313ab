/*
 * Wraps a purchase quote for entry, and in WrapLine picks the wrapper for each line by its
 * LineType. Headers and subtotals get their own types. A transaction line becomes
 * UIPurchaseQuoteItemLine when it is a quote item line and either the layout is Item or Items or
 * the line carries an item. Every other line falls through to UIPurchaseQuoteLine.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase quote being entered, with its lines by kind: headings, subtotals, items (on an item layout, or a hybrid one) and other amounts.</summary>
    public class UIPurchaseQuote : UIEnterPurchase<IPurchaseQuote, UIPurchaseQuoteLineBase>
    {
        public UIPurchaseQuote()
        {
        }

        public UIPurchaseQuote(IPurchaseQuote businessObject) : base(businessObject)
        {
        }

        public override string PurchaseType => "Quote";

        protected override UIPurchaseQuoteLineBase WrapLine(IPurchaseLineBase line)
        {
            switch (line.LineType)
            {
                case EnterPurchasesLineTypes.Header:
                    return new UIPurchaseQuoteHeaderLine((IPurchaseQuoteHeaderLine)line);
                case EnterPurchasesLineTypes.SubTotal:
                    return new UIPurchaseQuoteSubTotalLine((IPurchaseQuoteSubTotalLine)line);
                case EnterPurchasesLineTypes.Transaction:
                    // For example, an IPurchaseQuoteItemLine with no ItemId, on a layout that is
                    // neither Item nor Items, breaks out and is wrapped as a plain line. The cast
                    // below throws if a line is not an IPurchaseQuoteFinancialLine.
                    if (line is IPurchaseQuoteItemLine && (EnterPurchasesLayoutType == LayoutType.Item || EnterPurchasesLayoutType == LayoutType.Items || line.ItemId.HasValue))
                    {
                        return new UIPurchaseQuoteItemLine((IPurchaseQuoteItemLine)line);
                    }
                    break;
            }
            return new UIPurchaseQuoteLine((IPurchaseQuoteFinancialLine)line);
        }
    }
}
