using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Open invoices and orders falling due month by month, cumulated.</summary>
    public interface IBusinessInsightsCumulativeSalesForecastCollection
    {
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> Order { get; }
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> Invoice { get; }
    }
}
