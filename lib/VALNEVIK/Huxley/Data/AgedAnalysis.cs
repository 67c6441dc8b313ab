/*
 * Holds the totals for four ageing periods alongside the transactions listed in the analysis.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class AgedAnalysis : IAgedAnalysis
    {
        public decimal Period1Total { get; set; }
        public decimal Period2Total { get; set; }
        public decimal Period3Total { get; set; }
        public decimal Period4Total { get; set; }
        public IEnumerable<IAgedTransactionItem> Transactions { get; set; }
    }
}
