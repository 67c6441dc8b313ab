/*
 * Holds one month's amount as a point in a cumulative profit-and-loss series.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCumulativePLSummary : IBusinessInsightsCumulativePLSummary
    {
        public DateTime Month { get; set; }
        public decimal Amount { get; set; }
    }
}
