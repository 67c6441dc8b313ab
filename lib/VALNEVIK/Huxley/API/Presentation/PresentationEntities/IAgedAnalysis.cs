using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Presentation.PresentationEntities
{
    /// <summary>A card's open transactions and what is owed in each of the four ageing periods.</summary>
    public interface IAgedAnalysis
    {
        decimal Period1Total { get; }
        decimal Period2Total { get; }
        decimal Period3Total { get; }
        decimal Period4Total { get; }
        IEnumerable<IAgedTransactionItem> Transactions { get; }
    }
}
