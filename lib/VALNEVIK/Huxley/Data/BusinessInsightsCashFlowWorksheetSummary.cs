/*
 * One row of a cash flow worksheet: due date, description and card name, with money in, money out,
 * amount and cash available, each of which may be absent.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCashFlowWorksheetSummary : IBusinessInsightsCashFlowWorksheetSummary
    {
        public DateTime DueDate { get; set; }
        public string Description { get; set; }
        public string CardName { get; set; }
        public decimal? MoneyIn { get; set; }
        public decimal? MoneyOut { get; set; }
        public decimal? Amount { get; set; }
        public decimal? CashAvailable { get; set; }
    }
}
