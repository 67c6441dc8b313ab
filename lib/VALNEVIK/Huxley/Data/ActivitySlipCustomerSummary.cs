/*
 * Summarises activity slip figures for one customer row: units and amount with their unit type,
 * the rate and tax code, and three pairs of totals for actual, adjusted and billed work, each
 * given once as an amount and once in units. The customer id is nullable, so a row may carry no
 * customer.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ActivitySlipCustomerSummary : IActivitySlipSummary
    {
        public int Id { get; set; }
        public int? CustomerId { get; set; }
        public string CustomerName { get; set; }
        public decimal Units { get; set; }
        public decimal Amount { get; set; }
        public ActivityUnit ActivityUnitType { get; set; }
        public int ActivityId { get; set; }
        public int? JobId { get; set; }
        public DateTime Date { get; set; }
        public string Notes { get; set; }
        public decimal Rate { get; set; }
        public ITaxCode TaxCode { get; set; }
        public decimal Actual { get; set; }
        public decimal ActualinUnits { get; set; }
        public decimal AdjustmentAmount { get; set; }
        public decimal AdjustmentUnits { get; set; }
        public decimal Billed { get; set; }
        public decimal BilledinUnits { get; set; }
    }
}
