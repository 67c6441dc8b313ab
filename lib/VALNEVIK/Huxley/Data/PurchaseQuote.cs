using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A quote asked of the supplier; it posts nothing.</summary>
    public class PurchaseQuote : Purchase, IPurchaseQuote
    {
        IEnumerable<IPurchaseQuoteLine> IPurchaseQuote.Lines => new PurchaseLineView<IPurchaseQuoteLine>(Lines);
    }
}
