/*
 * Holds one month and its amount as a point in a cumulative sales series.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCumulativeSalesSummary : IBusinessInsightsCumulativeSalesSummary
    {
        public DateTime Month { get; set; }
        public decimal Amount { get; set; }
    }
}
