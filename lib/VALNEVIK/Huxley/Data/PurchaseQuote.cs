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
        public DocumentAction DocumentAction { get; set; }
        public IDictionary<string, PropertyObject> Properties { get; set; } = new Dictionary<string, PropertyObject>();
        IEnumerable<IPurchaseQuoteLine> IPurchaseQuote.Lines => LineViews<IPurchaseQuoteLine>();
    }
}
