/*
 * One item behind a cash position estimate: the month and category it belongs to, its description,
 * card name and due date, and money in and out.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCashPositionEstimateDetailSummary : IBusinessInsightsCashPositionEstimateDetailSummary
    {
        public DateTime Month { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string CardName { get; set; }
        public DateTime DueDate { get; set; }
        public decimal MoneyIn { get; set; }
        public decimal MoneyOut { get; set; }
    }
}
