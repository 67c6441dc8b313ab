/*
 * Holds a fixed set of superannuation fund summaries for display; the sequence passed in is stored
 * by reference and cannot be replaced afterwards.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class SuperannuationFundListContainer
    {
        public SuperannuationFundListContainer(IEnumerable<ISuperannuationFundSummary> superannuationFunds)
        {
            SuperannuationFunds = superannuationFunds;
        }

        public IEnumerable<ISuperannuationFundSummary> SuperannuationFunds { get; }
    }
}
